using System;
using PridaTor.Utils;
using UnityEngine;

namespace DG.Input
{
	/// <summary>
	/// A touch on the map: the map block under it and its screen position.
	/// </summary>
	public class MapEventArgs : EventArgs
	{
		public MapEventArgs(TwoDPoint block, Vector3 screenPosition)
		{
			Block = block;
			ScreenPosition = screenPosition;
		}

		public TwoDPoint Block { get; private set; }

		public Vector3 ScreenPosition { get; private set; }
	}
}
