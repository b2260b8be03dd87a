/*
 * Serializable shop data. A ShopVO is a category with a sprite and an array of ShopItem entries.
 * Each item holds an amount, a cost, display flags, sprite data and ids that link it to a
 * building, pack or shield.
 */
using System;
using DG.VO;

namespace DG.VO
{
	[Serializable()]
	public class ShopVO : IItemVO, INameableItemVO
	{
		public ShopVO() : base() { }


		public int id { get; set; }
		public int Category { get; set; }
		public string Name { get; set; }
		public string SpriteName { get; set; }
		public ShopItem[] Items { get; set; }		
	}

	[Serializable()]
	public class ShopItem : INameableItemVO
		
	{
		public ShopItem() : base() { }

		public int Bonus { get; set; }
		public bool BestValue { get; set; }
		public bool Hottest { get; set; }
		public int Amount { get; set; }
		public int Order { get; set; }
		public string Name { get; set; }
		public int Cost { get; set; }
		/// <summary>
		/// Price and KongregatePrice are kept as text, separate from the integer Cost.
		/// </summary>
		public string Price { get; set; }
		public string SpriteCollection { get; set; }
		public string[] Sprites { get; set; }
		public float SpriteScale { get; set; }
		public int BuildingId { get; set; }
		public string PackId { get; set; }
		public int ShieldId { get; set; }
		public bool IsFree { get; set; }
		public bool HideInShop { get; set; }
		public bool IsStarterPack { get; set; }
		public string KongregatePrice { get; set; }
	}
}
