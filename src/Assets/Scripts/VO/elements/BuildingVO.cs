/*
 * Holds a serializable building definition: category, size, a BuildingLevel array, icon sprites
 * and its texts, exposed through the item interfaces. Two nested static classes give other names
 * for global BuildingCategory values as constants.
 */
using System;
using DG.VO;

namespace DG.VO
{
	[Serializable()]
	public class BuildingVO : IItemVO, INameableItemVO, IDescribabletemVO, IShortDescribabletemVO, IStoryableItemVO
	{
		public BuildingVO() : base() { }

		public int id { get; set; }
		public string Prefab { get; set; }
		/// <summary>
		/// global:: is needed here because the nested class BuildingCategory hides the enum's name
		/// inside BuildingVO.
		/// </summary>
		public global::BuildingCategory Category { get; set; }
		public int ResourceId { get; set; }
		public int AttackType { get; set; }
		public int AOE { get; set; }
		public int Size { get; set; }
		public int ProjectileId { get; set; }
		public BuildingLevel[] Levels { get; set; }
		public int[] ConstructionForStrongholdLevel { get; set; }
		public string IconSpriteCollection { get; set; }
		public string[] IconSprites { get; set; }
		public float IconScaleRatio { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string ShortDescription { get; set; }
		public string CombatInfo { get; set; }
		public string Story { get; set; }

		// Other names the game uses for the building categories
		public static class BuildingCategory
		{
			/// <summary>
			/// These are compile-time constants, so they can serve as switch labels; Defense and
			/// Defensive are both Tower, so only one of them can label a case in one switch.
			/// </summary>
			public const global::BuildingCategory Base = global::BuildingCategory.Stronghold;
			public const global::BuildingCategory Offensive = global::BuildingCategory.Bastion;
			public const global::BuildingCategory Upgrade = global::BuildingCategory.Workshop;
			public const global::BuildingCategory Storage = global::BuildingCategory.Storage;
			public const global::BuildingCategory Defense = global::BuildingCategory.Tower;
			public const global::BuildingCategory Defensive = global::BuildingCategory.Tower;
			public const global::BuildingCategory Residential = global::BuildingCategory.HouseBuilding;
			public const global::BuildingCategory Academy = global::BuildingCategory.Academy;
			public const global::BuildingCategory Hatchery = global::BuildingCategory.Hatchery;
		}

		public static class ECategory
		{
			/// <summary>
			/// Core has the same value as BuildingCategory.Base, and Houses the same as
			/// Residential.
			/// </summary>
			public const global::BuildingCategory Core = global::BuildingCategory.Stronghold;
			public const global::BuildingCategory Houses = global::BuildingCategory.HouseBuilding;
		}
	}
}
