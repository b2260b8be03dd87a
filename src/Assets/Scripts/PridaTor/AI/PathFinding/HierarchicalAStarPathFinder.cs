using System.Collections.Generic;
using PridaTor.Utils;

namespace PridaTor.AI.PathFinding
{
    /// <summary>
    /// Hierarchical A* : the grid is cut in square clusters. Where a walkable stretch crosses the border of two
    /// clusters, a transition node is made on each side; inside a cluster, the transition nodes are joined by the
    /// paths the A* finder (a component beside this one) finds there. A search runs on that abstract graph, then
    /// its steps are replaced by the paths they stand for.
    /// </summary>
    public class HierarchicalAStarPathFinder : PathFinder
    {
        /// <summary>
        /// Width and height of a cluster, in nodes.
        /// </summary>
        public int clusterSize = 10;

        /// <summary>
        /// Taken from the same GameObject; every local search of this finder goes through it.
        /// </summary>
        private AStarPathFinder aStarPathFinder;

        /// <summary>
        /// One cluster for each grid node; the cluster covering a node is the one of its top left node.
        /// </summary>
        private HierarchicalAStarGraph graph;

        protected override void Awake()
        {
            base.Awake();
            aStarPathFinder = GetComponent<AStarPathFinder>();
            // One graph cell per grid node, but only the cells at multiples of clusterSize are
            // used as clusters.
            graph = new HierarchicalAStarGraph(Rect.Width, Rect.Height);
        }

        /// <summary>
        /// IsInitialized is cleared first; BuildAbstractGraph must run again before searching.
        /// </summary>
        public void Reset()
        {
            IsInitialized = false;
            graph.Reset();
        }

        /// <summary>
        /// Builds the transition nodes and their connections, inside the limit.
        /// </summary>
        public void BuildAbstractGraph(TwoDRect limit)
        {
            // Transitions between each cluster and the ones on its right and below it
            for (int x = 0; x < Rect.Width; x += clusterSize)
            {
                for (int y = 0; y < Rect.Height; y += clusterSize)
                {
                    // The right border of the cluster, column x + clusterSize - 1, is crossed into
                    // the next column. With clusterSize 10, the cluster at (0,0) links columns 9
                    // and 10. At the grid edge the outside node is null, so no transition is made.
                    AddTransitions(x + clusterSize - 1, y, 1, 0, limit);
                    AddTransitions(x, y + clusterSize - 1, 0, 1, limit);
                }
            }

            // Connections between the transition nodes of a cluster
            for (int x = 0; x < Rect.Width; x += clusterSize)
            {
                for (int y = 0; y < Rect.Height; y += clusterSize)
                {
                    HierarchicalAStarCluster cluster = GetCluster(x, y);
                    TwoDRect clusterRect = GetClusterRect(x, y);

                    // Each pair is searched once, inside the cluster only. The reversed path
                    // serves the other direction. Pairs with no path inside the cluster stay
                    // unconnected.
                    for (int i = 0; i < cluster.Nodes.Count; ++i)
                    {
                        for (int j = i + 1; j < cluster.Nodes.Count; ++j)
                        {
                            HierarchicalAStarClusterNode from = cluster.Nodes[i];
                            HierarchicalAStarClusterNode to = cluster.Nodes[j];
                            Path<INode> path = aStarPathFinder.FindPath(from.Node, to.Node, false, clusterRect);
                            if (path != null)
                            {
                                from.AddConnection(to, path);
                                to.AddConnection(from, Reverse(path));
                            }
                        }
                    }
                }
            }

            // Set only once every connection is stored.
            IsInitialized = true;
            OnInitialized();
        }

        /// <summary>
        /// Walks the border from (x, y), the last line of a cluster, along the other axis; each stretch of nodes
        /// walkable on both sides of the border gets one transition, in its middle.
        /// </summary>
        private void AddTransitions(int x, int y, int crossX, int crossY, TwoDRect limit)
        {
            // The walk runs across the crossing direction: a crossing to the right walks down the
            // column.
            int alongX = crossY;
            int alongY = crossX;
            int stretch = 0;

            // The extra step past the border is always closed, so a stretch reaching the last node
            // is still flushed.
            for (int i = 0; i <= clusterSize; ++i)
            {
                bool open = false;
                if (i < clusterSize)
                {
                    INode inside = grid.GetNode(x + i * alongX, y + i * alongY);
                    INode outside = grid.GetNode(x + i * alongX + crossX, y + i * alongY + crossY);
                    open = inside != null && outside != null && inside.IsWalkable && outside.IsWalkable
                        && limit.IsIn(inside.Coords) && limit.IsIn(outside.Coords);
                }

                if (open)
                {
                    ++stretch;
                }
                else if (stretch > 0)
                {
                    // Middle of the stretch that just ended. Open nodes 3 to 6, closed at i = 7:
                    // middle = 7 - 1 - 2 = 4.
                    int middle = i - 1 - stretch / 2;
                    // Existing transition nodes on these coordinates are reused, so borders met
                    // twice do not duplicate them.
                    HierarchicalAStarClusterNode inside = GetClusterNode(grid.GetNode(x + middle * alongX, y + middle * alongY));
                    HierarchicalAStarClusterNode outside = GetClusterNode(grid.GetNode(x + middle * alongX + crossX, y + middle * alongY + crossY));
                    inside.AddTransitionNode(outside);
                    outside.AddTransitionNode(inside);
                    stretch = 0;
                }
            }
        }

        public override Path<INode> FindPath(INode startNode, INode endNode, bool checkMainBlock, TwoDRect limit)
        {
            // With checkMainBlock, reaching any node of the same main block counts as arrived; the
            // path is the start alone.
            if ((checkMainBlock && startNode.ParentNode == endNode.ParentNode) || (checkMainBlock == false && startNode.Coords == endNode.Coords))
            {
                Path<INode> resultPathA = new Path<INode>();
                resultPathA.Add(startNode);
                return resultPathA;
            }

            // Both ends in one cluster: a path inside it, if any
            HierarchicalAStarCluster startCluster = GetCluster(startNode.Coords.X, startNode.Coords.Y);
            // When no path stays inside the shared cluster, the search goes on through the
            // abstract graph, since the way may leave and come back.
            if (startCluster == GetCluster(endNode.Coords.X, endNode.Coords.Y))
            {
                Path<INode> clusterPath = aStarPathFinder.FindPath(startNode, endNode, checkMainBlock, GetClusterRect(startNode.Coords.X, startNode.Coords.Y));
                if (clusterPath != null)
                {
                    return clusterPath;
                }
            }

            // The start joins the transition nodes of its cluster
            HierarchicalAStarClusterNode start;
            // A start that is not a transition gets a node of its own, joined one way to each
            // transition it reaches inside its cluster. It is not added to the cluster, so it
            // lasts only for this search.
            if (!startCluster.HasNode(startNode.Coords, out start))
            {
                start = new HierarchicalAStarClusterNode(startNode);
                TwoDRect startRect = GetClusterRect(startNode.Coords.X, startNode.Coords.Y);
                for (int i = 0; i < startCluster.Nodes.Count; ++i)
                {
                    Path<INode> path = aStarPathFinder.FindPath(startNode, startCluster.Nodes[i].Node, false, startRect);
                    if (path != null)
                    {
                        start.AddConnection(startCluster.Nodes[i], path);
                    }
                }
            }

            // The transition nodes of the clusters holding the end join it, until the search is over
            List<HierarchicalAStarClusterNode> joined = new List<HierarchicalAStarClusterNode>();
            List<HierarchicalAStarClusterNode> ends = new List<HierarchicalAStarClusterNode>();
            List<HierarchicalAStarCluster> endClusters = GetEndClusters(endNode, checkMainBlock);
            for (int c = 0; c < endClusters.Count; ++c)
            {
                HierarchicalAStarCluster cluster = endClusters[c];
                TwoDRect clusterRect = GetClusterRect(cluster.Coords.X, cluster.Coords.Y);
                for (int i = 0; i < cluster.Nodes.Count; ++i)
                {
                    HierarchicalAStarClusterNode transition = cluster.Nodes[i];
                    Path<INode> path = aStarPathFinder.FindPath(transition.Node, endNode, checkMainBlock, clusterRect);
                    // A path with fewer than two nodes gives the transition no step to take.
                    if (path == null || path.Count < 2)
                    {
                        continue;
                    }

                    INode last = null;
                    Path<INode> steps = new Path<INode>(path);
                    // With checkMainBlock, the last node may be any node of the main block, not
                    // endNode itself.
                    while (steps.Next())
                    {
                        last = steps.CurrentNode.node;
                    }
                    HierarchicalAStarClusterNode end;
                    // An end lying on a transition node is already part of the abstract graph.
                    if (cluster.HasNode(last.Coords, out end))
                    {
                        continue;
                    }
                    end = null;
                    // Transitions reaching the same end coordinates share one end node.
                    for (int e = 0; e < ends.Count; ++e)
                    {
                        if (ends[e].Coords == last.Coords)
                        {
                            end = ends[e];
                        }
                    }
                    if (end == null)
                    {
                        end = new HierarchicalAStarClusterNode(last);
                        ends.Add(end);
                    }
                    transition.AddConnection(end, path);
                    // Kept so the end connections can be removed after the search.
                    joined.Add(transition);
                }
            }

            // Runs over the cluster nodes, starting from start, inside limit.
            Path<INode> abstractPath = aStarPathFinder.FindPath(start, endNode, checkMainBlock, limit);
            Path<INode> resultPath = abstractPath != null ? Refine(startNode, abstractPath) : null;

            // Removed whether or not a path was found, so later searches never see these ends.
            for (int i = 0; i < joined.Count; ++i)
            {
                for (int e = 0; e < ends.Count; ++e)
                {
                    joined[i].Connections.Remove(ends[e]);
                }
            }

            return resultPath;
        }

        /// <summary>
        /// Each step of the abstract path becomes the path it stands for.
        /// </summary>
        private Path<INode> Refine(INode startNode, Path<INode> abstractPath)
        {
            Path<INode> resultPath = new Path<INode>();
            resultPath.Add(startNode);
            // The first step is the start node, already added to the result.
            abstractPath.Next();
            HierarchicalAStarClusterNode previous = (HierarchicalAStarClusterNode)abstractPath.CurrentNode.node;
            while (abstractPath.Next())
            {
                HierarchicalAStarClusterNode next = (HierarchicalAStarClusterNode)abstractPath.CurrentNode.node;
                Path<INode> step;
                if (previous.Connections.TryGetValue(next, out step))
                {
                    step = new Path<INode>(step);
                    // The first node of a stored path is the previous node, already in the result.
                    step.Next();
                    while (step.Next())
                    {
                        resultPath.Add(step.CurrentNode.node);
                    }
                }
                else
                {
                    // With no stored connection, only the node itself is added.
                    resultPath.Add(next.Node);
                }
                previous = next;
            }

            return resultPath;
        }

        /// <summary>
        /// The clusters holding the end node; with checkMainBlock, the ones holding any node of its main block.
        /// </summary>
        private List<HierarchicalAStarCluster> GetEndClusters(INode endNode, bool checkMainBlock)
        {
            List<HierarchicalAStarCluster> clusters = new List<HierarchicalAStarCluster>();
            AddCluster(clusters, endNode.Coords.X, endNode.Coords.Y);
            if (checkMainBlock)
            {
                // The main block is the top left one; its size is the count of nodes on its row pointing at it
                INode mainNode = endNode.ParentNode;
                int last = 0;
                while (grid.NodeExists(mainNode.Coords.X + last + 1, mainNode.Coords.Y) && grid.GetNode(mainNode.Coords.X + last + 1, mainNode.Coords.Y).ParentNode == mainNode)
                {
                    ++last;
                }
                AddCluster(clusters, mainNode.Coords.X, mainNode.Coords.Y);
                AddCluster(clusters, mainNode.Coords.X + last, mainNode.Coords.Y);
                AddCluster(clusters, mainNode.Coords.X, mainNode.Coords.Y + last);
                AddCluster(clusters, mainNode.Coords.X + last, mainNode.Coords.Y + last);
            }
            return clusters;
        }

        private void AddCluster(List<HierarchicalAStarCluster> clusters, int x, int y)
        {
            HierarchicalAStarCluster cluster = GetCluster(x, y);
            // Each cluster is listed once, however many corners fall in it.
            if (!clusters.Contains(cluster))
            {
                clusters.Add(cluster);
            }
        }

        private HierarchicalAStarCluster GetCluster(int x, int y)
        {
            // Rounds down to the cluster origin: with clusterSize 10, (23,7) maps to the cluster
            // at (20,0).
            return (HierarchicalAStarCluster)graph.GetNode(x - x % clusterSize, y - y % clusterSize);
        }

        private TwoDRect GetClusterRect(int x, int y)
        {
            // Always a full clusterSize square, even where it runs past the grid edge.
            return new TwoDRect(x - x % clusterSize, y - y % clusterSize, clusterSize, clusterSize);
        }

        private HierarchicalAStarClusterNode GetClusterNode(INode node)
        {
            HierarchicalAStarCluster cluster = GetCluster(node.Coords.X, node.Coords.Y);
            HierarchicalAStarClusterNode clusterNode;
            if (!cluster.HasNode(node.Coords, out clusterNode))
            {
                clusterNode = new HierarchicalAStarClusterNode(node);
                cluster.AddNode(clusterNode);
            }
            return clusterNode;
        }

        /// <summary>
        /// Builds the path back to front, each node inserted at the head.
        /// </summary>
        private static Path<INode> Reverse(Path<INode> path)
        {
            List<INode> nodes = new List<INode>();
            Path<INode> copy = new Path<INode>(path);
            while (copy.Next())
            {
                nodes.Insert(0, copy.CurrentNode.node);
            }
            return new Path<INode>(nodes.ToArray());
        }
    }
}
