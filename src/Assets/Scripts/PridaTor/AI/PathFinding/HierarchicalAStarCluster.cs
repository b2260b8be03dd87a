/*
 * Represents one cell of a HierarchicalAStarGraph as a container of HierarchicalAStarClusterNode
 * entries, at most one per coordinate, plus a set of Direction flags. It implements INode so it
 * can fill the graph's array, and it reports itself unwalkable with weight 1. Its ParentNode,
 * StoreNeighborNodes and GetDistance throw, so any search that calls them on a cluster fails.
 * Reset empties the nodes and directions without touching Coords or Grid.
 */
using System;
using System.Collections.Generic;
using Direction = DG.Utils.Directions.Direction;
using PridaTor.Collections;
using PridaTor.Utils;

namespace PridaTor.AI.PathFinding
{
    /// <summary>
    /// The abstract Cluster contains 1 or more transition nodes.
    /// </summary>
    public class HierarchicalAStarCluster : IPriorityQueueComparable<INode>, INode
    {
        public HierarchicalAStarCluster()
        {
            this.Nodes = new List<HierarchicalAStarClusterNode>();
            // Starts with no neighbor directions; Reset returns to this same state.
            this.Directions = Direction.None;
        }

        public INode ParentNode
        {
            get
            {
                throw new Exception("No Parent Node");
            }
        }

        public TwoDPoint Coords { get; private set; }

        public int Index { get; set; }

        public IGraph Grid { get; private set; }

        public INode Parent { get; set; }

        public float G { get; set; }
        public float H { get; set; }
        public float F { get; set; }

        public int Weight
        {
            get { return 1; }
        }

        public bool IsWalkable
        {
            get { return false; }
        }

        /// <summary>
        /// The list of Nodes
        /// </summary>
        public List<HierarchicalAStarClusterNode> Nodes { get; private set; }

        /// <summary>
        /// The directions the neighbors lays on.
        /// </summary>
        public Direction Directions { get; set; }

        /// <summary>
        /// Linear search by Coords. When nothing matches it returns false and node is null.
        /// </summary>
        public bool HasNode(TwoDPoint coords, out HierarchicalAStarClusterNode node)
        {
            int size = this.Nodes.Count;

            node = null;

            for (int i = 0; i < size; ++i)
            {
                if (Nodes[i].Coords == coords)
                {
                    node = Nodes[i];
                    return true;
                }
            }

            return false;
        }

        private bool HasNode(HierarchicalAStarClusterNode node)
        {
            for (int i = 0, size = this.Nodes.Count; i < size; ++i)
            {
                if (Nodes[i].Coords == node.Coords)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Duplicates are judged by Coords, so a second node at the same coordinates is ignored and
        /// the first one stays.
        /// </summary>
        public void AddNode(HierarchicalAStarClusterNode node)
        {
            if (!this.HasNode(node))
            {
                this.Nodes.Add(node);
            }
        }

        /// <summary>
        /// Called by the graph constructor with the cluster's own cell coordinates.
        /// </summary>
        public void Init(IGraph grid, TwoDPoint coords)
        {
            this.Grid = grid;
            this.Coords = coords;
        }

        /// <summary>
        /// Orders by F ascending: F 3 against another node's F 5 returns -1, and equal F returns 0.
        /// </summary>
        public int CompareQueueElementTo(INode other)
        {
            if (this.F > other.F)
                return 1;
            if (this.F < other.F)
                return -1;
            else
                return 0;
        }

        public int StoreNeighborNodes(bool crossCorners, bool crossAdjacentPoint, List<INode> neighbors, TwoDRect limit)
        {
            throw new Exception("Not Implemented");
        }

        public float GetDistance(INode to, HeuristicType heuristicType)
        {
            throw new Exception("Not Implemented");
        }

        public void Reset()
        {
            this.Nodes.Clear();
            this.Directions = Direction.None;
        }
    }
}
