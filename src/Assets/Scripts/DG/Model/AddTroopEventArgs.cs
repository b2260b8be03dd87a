/*
 * Carries a unit added to the troops; when built from a UnitVO alone, Unit stays null and only
 * UnitData is set.
 */
using System;
using DG.Gameplay;
using DG.VO;

namespace DG.Model
{
	public class AddTroopEventArgs : EventArgs
	{
		#region PROPERTIES

		public AddTroopEventArgs(UnitBehaviour unit)
		{
			Unit = unit;
			UnitData = unit.UnitData;
		}

		public AddTroopEventArgs(UnitVO unitData)
		{
			UnitData = unitData;
		}

		public UnitBehaviour Unit { get; private set; }

		public UnitVO UnitData { get; private set; }

		#endregion
	}
}
