/*
 * Declares a node comparison; its type parameter named INode shadows the pathfinding INode
 * interface.
 */
namespace PridaTor.AI.PathFinding
{
	public interface INodeComparable<INode>
	{
		int CompareNodeTo (INode other);
	}
}
