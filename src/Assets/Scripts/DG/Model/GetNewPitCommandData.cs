/*
 * Carries two arrays of map blocks: the pits that were removed and the new pits.
 */
using UnityEngine;
using DG.DataStructures;

namespace DG.Model
{
		public class GetNewPitCommandData
		{
				public GetNewPitCommandData ()
				{
				}

				public MapBlock [] RemovedPits {
						get;
						set;
				}

				public MapBlock [] NewPits {
						get;
						set;
				}

		}
}
