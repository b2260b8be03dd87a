/*
 * Searches paths between nodes across the graphs added to it. Initialized fires and IsInitialized
 * turns true once it is ready. A FindPath overload takes a TwoDRect that limits the search area.
 */
using System;
using System.Collections.Generic;
using PridaTor.Utils;

namespace PridaTor.AI.PathFinding
{
	public interface IPathFinder
	{
		event EventHandler Initialized;
		bool IsInitialized { get; }
		List<IGraph> Graphs { get; }
		TwoDRect Rect { get; }
		void AddGraph (IGraph graph);
		Path<INode> FindPath (INode startNode, INode endNode, bool checkMainBlock);
		Path<INode> FindPath (INode startNode, INode endNode, bool checkMainBlock, TwoDRect limit);
	}
}
