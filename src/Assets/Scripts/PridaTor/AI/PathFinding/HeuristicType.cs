/*
 * Distance metrics a node can use when measuring how far it is from another node.
 */
namespace PridaTor.AI.PathFinding
{
	public enum HeuristicType
	{
		Manhattan,
		Euclidean,
		Chebyshev
	}
}
