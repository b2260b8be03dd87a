/*
 * Carries the BuildingBehaviour that a set-building event reports to its handlers.
 */
using System;
using DG.Gameplay;

namespace DG.Model
{
	public class SetBuildingEventArgs : EventArgs
	{
		#region PROPERTIES

		public SetBuildingEventArgs(BuildingBehaviour building)
		{
			Building = building;
		}

		public BuildingBehaviour Building { get; private set; }

		#endregion
	}
}
