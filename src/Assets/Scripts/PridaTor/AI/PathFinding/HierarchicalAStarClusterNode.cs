/*
 * Wraps a grid node for hierarchical search. Position, grid, parent node and walkability are read
 * from the wrapped node, while G, H, F, Parent, Index and Weight belong to the wrapper. Each
 * wrapper holds Connections, which maps reachable nodes to stored paths, and a list of transition
 * nodes whose connections it can also use. StoreNeighborNodes feeds both sources into a search as
 * neighbors, GetConnection returns the stored path to a node, and Reset clears the wrapper along
 * with its wrapped node.
 */
using System.Collections.Generic;
using PridaTor.Collections;
using PridaTor.Utils;
using UnityEngine;

namespace PridaTor.AI.PathFinding
{
    /// <summary>
    /// The class used for the cluster.
    /// </summary>
    public class HierarchicalAStarClusterNode : IPriorityQueueComparable<INode>, INode
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="node"> The node on the grid. Used for check's properties. </param>
        public HierarchicalAStarClusterNode(INode node)
        {
            Parent = null;
            Index = -1;
            this.G = 0;
            this.H = 0;
            this.F = 0;
            // Weight has a private setter and is only ever set to 1, here and in Init.
            this.Weight = 1;
            this.Node = node;

            transitionNodes = new List<HierarchicalAStarClusterNode>();
            // Keyed by the target node, with the path leading to it as the value. AddConnection
            // allows at most one entry per target coordinate.
            Connections = new Dictionary<INode, Path<INode>>();
        }

        public INode ParentNode
        {
            get
            {
                return this.Node.ParentNode;
            }
        }

        public TwoDPoint Coords
        {
            get
            {
                return this.Node.Coords;
            }
        }

        public IGraph Grid
        {
            get
            {
                return this.Node.Grid;
            }
        }

        public INode Parent { get; set; }

        public int Index { get; set; }

        public float G { get; set; }
        public float H { get; set; }
        public float F { get; set; }

        public virtual int Weight { get; private set; }

        public virtual bool IsWalkable
        {
            get
            {
                return this.Node.IsWalkable;
            }
        }

        /// <summary>
        /// The referred node 
        /// </summary>
        public INode Node { get; private set; }

        public IDictionary<INode, Path<INode>> Connections { get; private set; }

        /// <summary>
        /// Linked nodes whose own Connections are consulted by GetConnection; they are always
        /// returned as neighbors.
        /// </summary>
        private List<HierarchicalAStarClusterNode> transitionNodes;

        /// <summary>
        /// Re-initialises the wrapped node as well and clears this wrapper's search state;
        /// Connections and transition nodes are kept.
        /// </summary>
        public virtual void Init(IGraph grid, TwoDPoint coords)
        {
            this.Node.Init(grid, coords);
            Parent = null;
            Index = -1;
            this.G = 0;
            this.H = 0;
            this.F = 0;
            this.Weight = 1;
        }

        public virtual void AddTransitionNode(HierarchicalAStarClusterNode transitionNode)
        {
            // No Equals override is shown, so List.Contains compares by reference and only the
            // same instance counts as a duplicate.
            if (!transitionNodes.Contains(transitionNode))
            {
                this.transitionNodes.Add(transitionNode);
            }
        }

        public int CompareQueueElementTo(INode other)
        {
            return this.Node.CompareQueueElementTo(other);
        }

        /// <summary>
        /// Matches by coordinates, not by identity.
        /// </summary>
        public bool HasConnection(HierarchicalAStarClusterNode node)
        {
            foreach (INode conectionsNode in this.Connections.Keys)
            {
                if (conectionsNode.Coords == node.Coords)
                {
                    return true;
                }
            }
            return false;
        }

        public void AddConnection(HierarchicalAStarClusterNode node, Path<INode> path)
        {
            // A node already listed as a transition node is not also stored as a connection, and a
            // second connection to the same coordinates is dropped; this also keeps Dictionary.Add
            // from throwing on a repeated key. A null path is logged and not stored.
            if (!this.transitionNodes.Contains(node) && !this.HasConnection(node))
            {
                if(path == null)
                {
                    UnityEngine.Debug.LogError("Path Null !! from " + Node.Coords + " to " + node.Coords);
                }
                if(path != null)
                {
                    this.Connections.Add(node, path);
                }
            }
        }

        public bool GetConnection(INode node, out Path<INode> path)
        {
            path = null;

            // Own connections are checked first; otherwise the first transition node that has a
            // connection to node supplies the path. On a false return, path is null.
            if (!this.Connections.TryGetValue(node, out path))
            {
                for (int i = 0, size = this.transitionNodes.Count; i < size; ++i)
                {
                    if (this.transitionNodes[i].Connections.TryGetValue(node, out path))
                    {
                        return true;
                    }
                }

                return false;
            }
            return true;
        }

        public int StoreNeighborNodes(bool crossCorners, bool crossAdjacentPoint, List<INode> neighbors, TwoDRect limit)
        {
            int neighborsCount = 0;
            // Existing list slots are overwritten first and the list grows only past its current
            // size, so entries beyond the returned count may be stale.
            int maxSize = neighbors.Count;

            foreach (var item in this.Connections)
            {
                // Connections at this node's own coordinates or outside limit are skipped. The
                // transition nodes below are added without either check.
                if (item.Key.Coords != this.Coords && limit.IsIn(item.Key.Coords))
                {
                    if (neighborsCount < maxSize)
                    {
                        neighbors[neighborsCount] = item.Key;
                    }
                    else
                    {
                        neighbors.Add(item.Key);
                    }
                    ++neighborsCount;
                }
            }

            for (int i = 0, size = this.transitionNodes.Count; i < size; ++i)
            {
                if (neighborsCount < maxSize)
                {
                    neighbors[neighborsCount] = this.transitionNodes[i];
                }
                else
                {
                    neighbors.Add(this.transitionNodes[i]);
                }
                ++neighborsCount;
            }

            if (neighborsCount == 0)
            {
                UnityEngine.Debug.LogError("NO Neighbors " + Coords.X + "x" + Coords.Y + " ConnectionsCount = " + this.Connections.Count);
            }

            return neighborsCount;
        }

        public float GetDistance(INode to, HeuristicType heuristicType)
        {
            int dx = Mathf.Abs(this.Coords.X - to.Coords.X);
            int dy = Mathf.Abs(this.Coords.Y - to.Coords.Y);

            // D starts as the Manhattan sum, which is returned as is for the same cell (0) or an
            // orthogonal neighbor (1). Beyond that the heuristic decides: dx 1 and dy 1 give 1
            // with Chebyshev, about 1.414 with Euclidean and 2 with Manhattan. An unlisted
            // heuristicType keeps the sum.
            float D = dx + dy;


            if(D > 1)
            {
                switch (heuristicType)
                {
                    case HeuristicType.Chebyshev:
                        D = Heuristic.Chebyshev(dx, dy);
                        break;
                    case HeuristicType.Euclidean:
                        D = Heuristic.Euclidean(dx, dy);
                        break;
                    case HeuristicType.Manhattan:
                        D = Heuristic.Manhattan(dx, dy);
                        break;
                }
            }

            return D;
        }

        /// <summary>
        /// G, H, F and Index keep their values until Init.
        /// </summary>
        public void Reset()
        {
            this.Node.Reset();

            this.Connections.Clear();
            this.transitionNodes.Clear();
            this.Parent = null;
        }
    }
}
