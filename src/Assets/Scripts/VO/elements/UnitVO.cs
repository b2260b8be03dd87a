/*
 * Serializable unit definition. It holds fixed data such as icon, prefab, targeting and colours,
 * plus one UnitLevel entry per level. Name, Description, CombatInfo and Story are keys translated
 * by the interface extensions.
 */
using System;
using DG.VO;

namespace DG.VO
{
	[Serializable()]
	public class UnitVO : IDescribabletemVO, IItemVO, INameableItemVO, IStoryableItemVO
	{
		public int id { get; set; }
		public Single scale;

		public UnitVO() : base() { }
		public int HousingSpace { get; set; }
		public int Category { get; set; }
		/// <summary>
		/// Indexed by the user's zero-based unit level; the research button treats the last index
		/// as the maximum level.
		/// </summary>
		public UnitLevel[] Levels { get; set; }
		public int ProjectileId { get; set; }
		public int AOE { get; set; }
		public int RequieredBastionLevel { get; set; }
		public int order { get; set; }
		public string IconSC { get; set; }
		public string IconName { get; set; }
		public int OffensiveTarget { get; set; }
		public int AttackType { get; set; }
		public int MovementType { get; set; }
		public int TargetBuildingCategory { get; set; }
		public string InfoSprite { get; set; }
		public string PrefabName { get; set; }
		public Single[] color { get; set; }
		public Single[] eggColor { get; set; }
		public string Name { get; set; }

		public string Description { get; set; }

		public string CombatInfo { get; set; }

		public string Story { get; set; }
	}

	[Serializable()]
	public class UnitLevel
	{
		public UnitLevel() : base() { }

		public int Health { get; set; }
		public int Damage { get; set; }
		public double Rate { get; set; }
		public double AttackDelay { get; set; }
		public int AttackRange { get; set; }
		public int DetectionRange { get; set; }
		public int TrainingTime { get; set; }
		public int Speed { get; set; }
		public Int32[] Cost { get; set; }
		/// <summary>
		/// Indexed by resource: the research button reads the Resource.Mana entry and shows 0 when
		/// this array is null.
		/// </summary>
		public Int32[] UpgradeCost { get; set; }
		public int UpgradeTime { get; set; }
		public int Capacity { get; set; }
		/// <summary>
		/// Academy level needed to research past this level, compared with the level of the
		/// research panel's building.
		/// </summary>
		public int RequieredAcademyLevel { get; set; }
	}
}
