using System;
using Zenrorel.Net;

namespace DG.DataStructures
{
	/// <summary>
	/// The block where a unit of a replay was spawned.
	/// </summary>
	[Serializable()]
	public class ReplayUnitActionSpawnCoord
	{
		public ReplayUnitActionSpawnCoord() : base() {}

		public int X { get; set; }
		public int Y { get; set; }

		public IServerRequestData ToServerData()
		{
			ServerRequestData rValue = new ServerRequestData();
			rValue.AddNumber("X", X);
			rValue.AddNumber("Y", Y);
			return rValue;
		}
	}
}
