/*
 * Serializable rubble definition with sprite, cost, reward, size and destruction time data, whose
 * Name is a key translated through LocalizedName.
 */
using System;
using UnityEngine;
using DG.VO;

namespace DG.VO
{
	[Serializable()]
	public class RubbleVO : IItemVO, INameableItemVO
	{
		public RubbleVO() : base()
		{ 
			// SpriteColor starts as three zero values, so it is never null before data fills it.
			SpriteColor = new Single[3]; 
		}


		public int id { get; set; }
		public string Prefab { get; set; }
		public string SpriteName { get; set; }
		public Single[] SpriteColor { get; set; }
		public string SpriteCollection { get; set; }
		public string Name { get; set; }
		public Int32[] Cost { get; set; }
		public int DestructionTime { get; set; }
		public Int32[] Reward { get; set; }
		public Int32 StrongholdLevel;
		public Int32 Size { get; set; }
	}
}
