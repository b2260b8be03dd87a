using System;
using Zenrorel.Net;

namespace DG.DataStructures
{
	/// <summary>
	/// The units of one kind in a battle: how many there were, were spawned, died and retreated.
	/// </summary>
	[Serializable()]
	public class BattleResultUnit
	{
		public BattleResultUnit() : base() {}

		public int Id { get; set; }
		public int Count { get; set; }
		public int Spawned { get; set; }
		public int Dead { get; set; }
		public int Retreated { get; set; }

		public IServerRequestData ToServerData()
		{
			ServerRequestData rValue = new ServerRequestData();
			rValue.AddNumber("Id", Id);
			rValue.AddNumber("Count", Count);
			rValue.AddNumber("Spawned", Spawned);
			rValue.AddNumber("Dead", Dead);
			rValue.AddNumber("Retreated", Retreated);
			return rValue;
		}
	}
}
