/*
 * Serializable holder for the game's definition tables, one array per kind of item, with no logic;
 * the constructor sets nothing, so each array stays null until the deserializer or a caller fills
 * it.
 */
using System;
using DG.VO;

namespace DG.DataStructures
{
	/// <summary>
	/// The game's item definitions, as the server gives them.
	/// </summary>
	[Serializable()]
	public class GameData
	{
		public GameData() : base() {}

		public BattleMenuVO[] BattleMenu { get; set; }
		public BuildingVO[] Buildings { get; set; }
		public ExpeditionVO[] Expeditions { get; set; }
		public PathVO[] Paths { get; set; }
		public ProjectileVO[] Projectiles { get; set; }
		public ShopVO[] Shop { get; set; }
		public UnitVO[] Units { get; set; }
		public PitVO[] Pits { get; set; }
		public RangeVO[] Ranges { get; set; }
		public RubbleVO[] Rubbles { get; set; }
		public HouseVO[] Houses { get; set; }
		public ShieldVO[] Shields { get; set; }
	}
}
