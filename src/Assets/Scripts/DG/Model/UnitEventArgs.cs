/*
 * Event data for a unit spawn: two integer ids and the spawn coordinates, set once by the
 * constructor and read-only afterwards.
 */
using System;
using PridaTor.Utils;

namespace DG.Model
{
	public class UnitSpawnEventArgs : EventArgs
	{
		#region PROPERTIES

		public UnitSpawnEventArgs(int uniqUnitId, int unitId, TwoDPoint spawnCoords)
		{
			UniqUnitId = uniqUnitId;
			UnitId = unitId;
			SpawnCoords = spawnCoords;
		}

		public int UniqUnitId { get; private set; }

		public int UnitId { get; private set; }

		public TwoDPoint SpawnCoords { get; private set; }

		#endregion
	}
}
