/*
 * Finds a path between two grid nodes with A*, optionally taking line-of-sight shortcuts. FindPath
 * keeps three things in instance fields: an open list sorted by F, a closed set, and a cameFrom
 * table indexed by coordinates that records each node's predecessor. All three are cleared at the
 * start of every call. When the goal node is popped, ReconstructPathRecursive walks cameFrom back
 * to the start and rebuilds the path in forward order. LineOfSight and IsIntersectNode decide
 * whether a neighbor may take the current node's predecessor as its own predecessor.
 */
using System.Collections.Generic;
using System;
using DG.Utils;
using PridaTor.Collections;
using PridaTor.Utils;

namespace PridaTor.AI.PathFinding
{
    /// <summary>
    /// A* implementation.
    /// </summary>
    public class AStarPathFinder : PathFinder
    {
        /// <summary>
        /// Serialized choice that Awake binds through the HeuristicType property. Writing this
        /// field directly later does not change the heuristic delegate; only the property setter
        /// does.
        /// </summary>
        public HeuristicType heuristicType;
        /// <summary>
        /// Passed to StoreNeighborNodes. LineOfSight also reads it together with
        /// crossAdjacentPoint: if either flag is off, a sight line may not change both axes.
        /// </summary>
        public bool crossCorners;
        public bool crossAdjacentPoint;
        /// <summary>
        /// Enables the branch in FindPath that links a neighbor straight to the current node's
        /// predecessor when that predecessor can see it.
        /// </summary>
        public bool useLineOfSight;
        /// <summary>
        /// Predecessor of each node, indexed by [X, Y] and sized to Rect in Awake. Null marks the
        /// start node or a node not reached yet.
        /// </summary>
        private INode[,] cameFrom;
        private SortedNodeList<INode> _open = new SortedNodeList<INode>();
        private NodeList<INode> _close = new NodeList<INode>();

        /// <summary>
        /// Estimates the remaining cost from absolute coordinate differences. It is set only by the
        /// HeuristicType setter.
        /// </summary>
        private HeuristicDelegate heuristic;
        public delegate float HeuristicDelegate(int dx, int dy);

        public HeuristicType HeuristicType
        {
            set
            {
                heuristicType = value;
                // A value outside the three handled cases leaves the previous delegate in place.
                switch (heuristicType)
                {
                    case HeuristicType.Chebyshev:
                        heuristic = Heuristic.Chebyshev;
                        break;
                    case HeuristicType.Euclidean:
                        heuristic = Heuristic.Euclidean;
                        break;
                    case HeuristicType.Manhattan:
                        heuristic = Heuristic.Manhattan;
                        break;
                }
            }
            get
            {
                return heuristicType;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            cameFrom = new INode[Rect.Width, Rect.Height];
            // Assigning the field's own value through the property runs the setter, so heuristic
            // is bound before any FindPath call.
            HeuristicType = heuristicType;
            IsInitialized = true;
            OnInitialized();
        }

        public override Path<INode> FindPath(INode startNode, INode endNode, bool checkMainBlock, TwoDRect limit)
        {
            // With checkMainBlock, any node sharing endNode's ParentNode counts as the goal;
            // otherwise the coordinates must match. If the start already qualifies, the path is
            // just the start node.
            if ((checkMainBlock && startNode.ParentNode == endNode.ParentNode) || (checkMainBlock == false && startNode.Coords == endNode.Coords))
            {
                Path<INode> resultPathA = new Path<INode>();
                resultPathA.Add(startNode);
                return resultPathA;
            }

            // A default TwoDRect means no limit was given, so the search is bounded by the whole
            // Rect.
            if (limit == new TwoDRect())
            {
                limit = Rect;
            }

            // Reused for every expanded node. StoreNeighborNodes may overwrite slots in place, so
            // only its returned count is meaningful.
            List<INode> tmpNeighbors = new List<INode>(8);

            _close.Clear();
            _open.Clear();

            // reset table of cameFrom
            for (int x = 0; x < Rect.Width; ++x)
            {
                for (int y = 0; y < Rect.Height; ++y)
                {
                    cameFrom[x, y] = null;
                }
            }

            // G lives on the nodes themselves and keeps its value between calls, so the start's G
            // must be zeroed here.
            startNode.G = 0.0f;
            // F = G + H
            startNode.F = startNode.G + heuristic(Math.Abs(startNode.Coords.X - endNode.Coords.X), Math.Abs(startNode.Coords.Y - endNode.Coords.Y));

            // A start outside limit leaves the open list empty, so the loop is skipped and null is
            // returned.
            if (limit.IsIn(startNode.Coords))
            {
                _open.Add(startNode);
            }

            while (_open.Count > 0)
            {
                // the current node is the node which have the lower G + H and not already treated !
                INode currentNode = _open.RemoveFirst();
                // is current node is an ending node or is adjacent point of an ending node ?
                if ((checkMainBlock && currentNode.ParentNode == endNode.ParentNode) || (checkMainBlock == false && currentNode.Coords == endNode.Coords))
                {
                    int blockerIndex = -1;
                    // so we get the path from the start node to the current node
                    // and we add the current node to this path.
                    Path<INode> resultPath = ReconstructPath(cameFrom, cameFrom[currentNode.Coords.X, currentNode.Coords.Y], out blockerIndex);
                    // ReconstructPath was given the predecessor, so the goal itself is appended
                    // last. The start node never reaches this point, because that case returned
                    // before the loop, so the predecessor here is never null.
                    resultPath.Add(currentNode);
                    return resultPath;
                }

                // mark the current node does not have to be treated again
                _close.Add(currentNode);

                // we get neighbors of the current node
                int count = currentNode.StoreNeighborNodes(crossCorners, crossAdjacentPoint, tmpNeighbors, limit);

                // Bounded by count rather than tmpNeighbors.Count, because entries past count can
                // be left over from an earlier node.
                for (int i = 0; i < count; ++i)
                {
                    INode neighborNode = tmpNeighbors[i];

                    // if there is no the neighbor node or this node is unwalkable, we go to the next
                    if (neighborNode == null)
                    {
                        continue;
                    }

                    if (neighborNode.IsWalkable == false)
                    {
                        continue;
                    }

                    // if the neighbor node is already treated, we go to the next
                    if (_close.Contains(neighborNode))
                    {
                        continue;
                    }

                    // When the current node's predecessor can see the neighbor, the neighbor is
                    // linked to that predecessor and the current node is skipped. G then becomes
                    // the predecessor's G plus their straight distance, and continue prevents the
                    // ordinary step below from also applying. Without a predecessor, or without
                    // sight, the ordinary step runs.
                    if (useLineOfSight)
                    {
                        // is the node outside the range of seen node ?
                        if (cameFrom[currentNode.Coords.X, currentNode.Coords.Y] != null)
                        {
                            if (LineOfSight(cameFrom[currentNode.Coords.X, currentNode.Coords.Y], neighborNode))
                            {
                                float newTmpG = cameFrom[currentNode.Coords.X, currentNode.Coords.Y].G + cameFrom[currentNode.Coords.X, currentNode.Coords.Y].GetDistance(neighborNode, heuristicType);

                                // Same acceptance rule as the ordinary step below.
                                if (newTmpG < neighborNode.G || _open.Contains(neighborNode) == false)
                                {
                                    cameFrom[neighborNode.Coords.X, neighborNode.Coords.Y] = cameFrom[currentNode.Coords.X, currentNode.Coords.Y];
                                    neighborNode.G = newTmpG;
                                    // F = G + H
                                    neighborNode.F = neighborNode.G + heuristic(Math.Abs(neighborNode.Coords.X - endNode.Coords.X), Math.Abs(neighborNode.Coords.Y - endNode.Coords.Y));
                                    if (!_open.Contains(neighborNode))
                                    {
                                        // Insertion by F keeps RemoveFirst returning the lowest F.
                                        _open.AddDichotomic(neighborNode);
                                    }
                                }
                                continue;
                            }
                        }
                    }

                    // calculate the temporary value of g(x)
                    // it is the G(x) of the current node
                    // plus the distance between the current node and his neighbor node
                    // plus the weight of the neighbor node
                    float tmpG = currentNode.G + currentNode.GetDistance(neighborNode, heuristicType) + neighborNode.Weight;

                    // A node not yet in the open list takes the new cost whatever stale G it holds
                    // from an earlier search; a node already open is updated only when the cost is
                    // lower. For example, current G 3, distance 1 and neighbor weight 2 give tmpG
                    // 6.
                    if (tmpG < neighborNode.G || _open.Contains(neighborNode) == false)
                    {
                        cameFrom[neighborNode.Coords.X, neighborNode.Coords.Y] = currentNode;
                        neighborNode.G = tmpG;
                        // F = G + H
                        neighborNode.F = neighborNode.G + heuristic(Math.Abs(neighborNode.Coords.X - endNode.Coords.X), Math.Abs(neighborNode.Coords.Y - endNode.Coords.Y));

                        if (!_open.Contains(neighborNode))
                        {
                            _open.AddDichotomic(neighborNode);
                        }
                    }
                }
            }
            // no path to the ending node
            return null;
        }

        /// <summary>
        /// The path starts at the node whose cameFrom entry is null, which is the search's start
        /// node.
        /// </summary>
        private Path<INode> ReconstructPath(INode[,] cameFrom, INode currentNode, out int blockerIndex)
        {
            Path<INode> resultPath = new Path<INode>();
            int currentBlockerIndex = -1;
            blockerIndex = this.ReconstructPathRecursive(cameFrom, currentNode, resultPath, currentBlockerIndex);
            return resultPath;
        }

        /// <summary>
        /// Recursing before adding puts older nodes first. For S -&gt; A -&gt; B, the call on B
        /// recurses to A and then to S, which adds S; A is added next and B last, giving S, A, B.
        /// Recursion depth equals path length.
        /// </summary>
        private int ReconstructPathRecursive(INode[,] cameFrom, INode currentNode, Path<INode> result, int currentBlockerIndex)
        {
            INode nextNode = cameFrom[currentNode.Coords.X, currentNode.Coords.Y];

            if (nextNode != null)
            {
                currentBlockerIndex = this.ReconstructPathRecursive(cameFrom, nextNode, result, currentBlockerIndex);
            }

            // Only the deepest call finds -1 here, while result is still empty, so the index
            // becomes 0 and is passed back up unchanged.
            if (currentBlockerIndex == -1)
            {
                currentBlockerIndex = result.Count;
            }

            result.Add(currentNode);

            return currentBlockerIndex;
        }

        /// <summary>
        /// Scans every cell of the rectangle spanned by the two nodes, edges included, stepping
        /// from node1 toward node2. It returns false at the first cell outside the grid, at a
        /// forbidden diagonal offset, or at an unwalkable cell the straight segment passes through.
        /// </summary>
        private bool LineOfSight(INode node1, INode node2)
        {
            int dX = node2.Coords.X - node1.Coords.X;
            int dY = node2.Coords.Y - node1.Coords.Y;
            int signX;
            int signY;

            // dX and dY become magnitudes and signX and signY hold the direction, so the loops
            // below can count up from 0 whichever way node2 lies.
            if (dX < 0)
            {
                dX = -dX;
                signX = -1;
            }
            else
            {
                signX = 1;
            }

            if (dY < 0)
            {
                dY = -dY;
                signY = -1;
            }
            else
            {
                signY = 1;
            }

            for (int stepX = 0; stepX <= dX; ++stepX)
            {
                int iX = stepX * signX;
                int x = node1.Coords.X + iX;

                for (int stepY = 0; stepY <= dY; ++stepY)
                {
                    int iY = stepY * signY;
                    int y = node1.Coords.Y + iY;

                    //A block is considered void if this is outside the area
                    INode node = this.grid.GetNode(x, y);

                    if (node == null)
                    {
                        return false;
                    }

                    // When either crossing flag is off, reaching offset (±1, ±1) from node1 fails.
                    // That offset lies inside the rectangle whenever node2 differs from node1 on
                    // both axes, so such sight lines are always rejected.
                    if (crossCorners == false || crossAdjacentPoint == false)
                    {
                        if (IsDiagonal(iX, iY))
                        {
                            return false;
                        }
                    }

                    // Only cells whose diamond the segment touches can block; an unwalkable cell
                    // beside the segment does not.
                    if (IsIntersectNode(node, node1.Coords.X, node1.Coords.Y, node2.Coords.X, node2.Coords.Y) == true && node.IsWalkable == false)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// True only for the four offsets of magnitude one on both axes.
        /// </summary>
        private bool IsDiagonal(int dX, int dY)
        {
            return (dX == -1 && dY == -1) || (dX == 1 && dY == -1) || (dX == 1 && dY == 1) || (dX == -1 && dY == 1);
        }

        /// <summary>
        /// Tests the segment p0-p1 against the four edges of a diamond centred on node, with
        /// vertices (x, y-0.5), (x-0.5, y), (x, y+0.5) and (x+0.5, y). A hit on any one edge
        /// counts.
        /// </summary>
        private bool IsIntersectNode(INode node, float p0X, float p0Y, float p1X, float p1Y)
        {
            float np0X = node.Coords.X;
            float np0Y = node.Coords.Y - 0.5f;

            float np1X = node.Coords.X - 0.5f;
            float np1Y = node.Coords.Y;

            if (Physics.Intersect(np0X, np0Y, np1X, np1Y, p0X, p0Y, p1X, p1Y))
            {
                return true;
            }

            np0X = node.Coords.X - 0.5f;
            np0Y = node.Coords.Y;
            np1X = node.Coords.X;
            np1Y = node.Coords.Y + 0.5f;

            if (Physics.Intersect(np0X, np0Y, np1X, np1Y, p0X, p0Y, p1X, p1Y))
            {
                return true;
            }

            np0X = node.Coords.X;
            np0Y = node.Coords.Y + 0.5f;
            np1X = node.Coords.X + 0.5f;
            np1Y = node.Coords.Y;

            if (Physics.Intersect(np0X, np0Y, np1X, np1Y, p0X, p0Y, p1X, p1Y))
            {
                return true;
            }

            np0X = node.Coords.X + 0.5f;
            np0Y = node.Coords.Y;
            np1X = node.Coords.X;
            np1Y = node.Coords.Y - 0.5f;

            if (Physics.Intersect(np0X, np0Y, np1X, np1Y, p0X, p0Y, p1X, p1Y))
            {
                return true;
            }

            return false;
        }
    }
}
