/*
 * Grid cell that the pathfinder searches and that can sit in a priority queue through
 * IPriorityQueueComparable. Init attaches the node to its graph and coordinates. The search writes
 * Parent, G, H, F and Index on the node, and Reset clears that per-search state.
 */
using System.Collections.Generic;
using PridaTor.Collections;
using PridaTor.Utils;

namespace PridaTor.AI.PathFinding
{
	public interface INode : IPriorityQueueComparable<INode>
	{
		INode ParentNode { get; }
		TwoDPoint Coords { get; }
		int Index { get; set; }
		IGraph Grid { get; }
		INode Parent { get; set; }
		float G { get; set; }
		float H { get; set; }
		float F { get; set; }
		int Weight { get; }
		bool IsWalkable { get; }
		void Init (IGraph Grid, TwoDPoint coords);
		/// <summary>
		/// Fills the caller-supplied neighbors list within the limit rectangle, with the flags
		/// controlling corner and adjacent-point moves, and returns an int.
		/// </summary>
		int StoreNeighborNodes (bool crossCorners, bool crossAdjacentPoint, List<INode> neighbors, TwoDRect limit);
		float GetDistance (INode to, HeuristicType heuristicType);
		void Reset ();
	}
}
