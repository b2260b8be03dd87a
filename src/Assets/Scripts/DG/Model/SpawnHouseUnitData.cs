/*
 * Carries a unit id and the X and Y coordinates that a house unit spawns from.
 */
using UnityEngine;
using DG.DataStructures;

namespace DG.Model
{
		public class SpawnHouseUnitData
		{
				public SpawnHouseUnitData ()
				{
				}

				public int UnitId {
						get;
						set;
				}

				public int FromX {
						get;
						set;
				}

				public int FromY {
						get;
						set;
				}
		}
}
