using System;
using System.Collections.Generic;
using PridaTor.Utils;

namespace PridaTor.AI.PathFinding
{
    /// <summary>
    /// A node of a grid: its coordinates, its neighbours on the grid and the values an A* search keeps on it.
    /// </summary>
    public class Node : INode
    {
        /// <summary>
        /// A new node is its own parent node, and its Index is -1.
        /// </summary>
        public Node()
        {
            ParentNode = this;
            Index = -1;
        }

        /// <summary>
        /// The node this one belongs to (a node covered by a bigger item points to the item's first node).
        /// </summary>
        public INode ParentNode { get; set; }

        public TwoDPoint Coords { get; private set; }

        /// <summary>
        /// The grid layer the node lies on.
        /// </summary>
        public int Layer { get; protected set; }

        public int Index { get; set; }

        public IGraph Grid { get; private set; }

        public INode Parent { get; set; }

        public float G { get; set; }
        public float H { get; set; }
        public float F { get; set; }

        /// <summary>
        /// Extra cost to walk on the node.
        /// </summary>
        public virtual int Weight
        {
            get { return 0; }
        }

        public virtual bool IsWalkable
        {
            get { return true; }
        }

        public virtual void Init(IGraph grid, TwoDPoint coords)
        {
            Grid = grid;
            Coords = coords;
            // Clears the values a former search left behind.
            Parent = null;
            Index = -1;
            G = 0;
            H = 0;
            F = 0;
        }

        public int CompareQueueElementTo(INode other)
        {
            if (F > other.F)
                return 1;
            if (F < other.F)
                return -1;
            else
                return 0;
        }

        /// <summary>
        /// Stores the neighbours lying inside the limit: North, West, South, East, then the diagonal ones
        /// when crossCorners is set. Without crossAdjacentPoint, a diagonal neighbour is only reached when
        /// both nodes beside the move are walkable.
        /// </summary>
        /// <returns>The number of neighbours stored at the start of the list.</returns>
        public int StoreNeighborNodes(bool crossCorners, bool crossAdjacentPoint, List<INode> neighbors, TwoDRect limit)
        {
            int neighborsCount = 0;

            // The straight offsets come in this order: (0,-1), (1,0), (0,1), (-1,0).
            neighborsCount = StoreNeighborNode(0, -1, neighbors, neighborsCount, limit);
            neighborsCount = StoreNeighborNode(1, 0, neighbors, neighborsCount, limit);
            neighborsCount = StoreNeighborNode(0, 1, neighbors, neighborsCount, limit);
            neighborsCount = StoreNeighborNode(-1, 0, neighbors, neighborsCount, limit);

            if (crossCorners)
            {
                for (int dx = -1; dx <= 1; dx += 2)
                {
                    for (int dy = -1; dy <= 1; dy += 2)
                    {
                        // Cutting a corner needs both side nodes walkable; a side past the grid
                        // edge blocks it.
                        if (!crossAdjacentPoint)
                        {
                            INode sideX = Grid.GetNode(Coords.X + dx, Coords.Y);
                            INode sideY = Grid.GetNode(Coords.X, Coords.Y + dy);
                            if (sideX == null || !sideX.IsWalkable || sideY == null || !sideY.IsWalkable)
                            {
                                continue;
                            }
                        }
                        // The diagonals come in this order: (-1,-1), (-1,1), (1,-1), (1,1).
                        neighborsCount = StoreNeighborNode(dx, dy, neighbors, neighborsCount, limit);
                    }
                }
            }

            return neighborsCount;
        }

        private int StoreNeighborNode(int dx, int dy, List<INode> neighbors, int neighborsCount, TwoDRect limit)
        {
            INode node = Grid.GetNode(Coords.X + dx, Coords.Y + dy);

            // Walkability is not checked here; only the grid edge and the limit are.
            if (node == null || !limit.IsIn(node.Coords))
            {
                return neighborsCount;
            }

            // The list is reused between calls: slots are overwritten, and entries past the
            // returned count are left from earlier calls.
            if (neighborsCount < neighbors.Count)
            {
                neighbors[neighborsCount] = node;
            }
            else
            {
                neighbors.Add(node);
            }
            return neighborsCount + 1;
        }

        public float GetDistance(INode to, HeuristicType heuristicType)
        {
            int dx = Math.Abs(Coords.X - to.Coords.X);
            int dy = Math.Abs(Coords.Y - to.Coords.Y);

            float D = dx + dy;

            // Distances of 0 or 1 stay as dx + dy whatever the heuristic. A diagonal step (dx 1,
            // dy 1) gives 2 and goes to the heuristic. A type not listed keeps the sum.
            if (D > 1)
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
        /// Grid and Coords are kept; the node again becomes its own parent node.
        /// </summary>
        public virtual void Reset()
        {
            ParentNode = this;
            Parent = null;
            Index = -1;
            G = 0;
            H = 0;
            F = 0;
        }
    }
}
