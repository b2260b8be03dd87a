/*
 * Rectangular grid of pathfinding nodes addressed by x and y within Width and Height.
 * GetNodeAtPosition converts a world position to block coordinates and reports success as its
 * return value.
 */
using PridaTor.Utils;
using UnityEngine;

namespace PridaTor.AI.PathFinding
{
	public interface IGraph
	{
		int Width { get; }
		int Height { get; }
		INode GetNode(int x, int y);
		bool GetNodeAtPosition(Vector3 position, out int blockX, out int blockY);
		Vector3 GetNodePosition(int x, int y);
		INode[,] GetNodes();
		bool NodeExists(int x, int y);
	}
}
