using System;

namespace DG.DataStructures
{
	/// <summary>
	/// Resources of the player after a command: [gems, gold, food, mana].
	/// </summary>
	[Serializable()]
	public class ResourceData
	{
		public ResourceData() : base() {}

		public int[] Resources { get; set; }
	}
}
