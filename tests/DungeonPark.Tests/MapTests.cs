/*
 * Exercises the pathfinding on a map GameObject built the way a scene holds it: a grid of cells
 * whose walkability each test flips, an A* finder, a hierarchical finder and the
 * PathFinderManager. MakeMap builds the map. Wall closes a column except for one gap. Walk drains
 * a returned path and checks each step, so every test can read the path as a plain list of nodes.
 * Tests that query the manager call BuildAbstractGraph first, and call it again after changing
 * cells.
 */
using System.Collections.Generic;
using DG.Managers;
using PridaTor.AI.PathFinding;
using PridaTor.Utils;
using UnityEngine;
using Xunit;

namespace DungeonPark.Tests
{
    public class MapTests
    {
        // A grid node whose walkability the test sets.
        class Cell : Node
        {
            /// <summary>
            /// Starts true, so every cell of a new grid is walkable until a test closes it.
            /// </summary>
            public bool Open = true;

            public override bool IsWalkable
            {
                get { return Open; }
            }
        }

        class CellGrid : PridaTor.AI.PathFinding.Grid
        {
            /// <summary>
            /// Overriding the factory makes every grid node a Cell, which the (Cell) casts in the
            /// tests rely on.
            /// </summary>
            protected override INode NodeFactory(IGraph grid, TwoDPoint coord)
            {
                Cell cell = new Cell();
                cell.Init(grid, coord);
                return cell;
            }
        }

        // The map GameObject as the scene holds it: the grid, the A* finder, the hierarchical one and the manager.
        static CellGrid MakeMap(int size)
        {
            Host.Reset();
            GameObject map = new GameObject("Map");
            // Unity defers Awake on an inactive object, so the components start only on
            // activation, after their fields below are set.
            map.SetActive(false);
            CellGrid grid = map.AddComponent<CellGrid>();
            grid.mapWidth = size;
            grid.mapHeight = size;
            grid.blockWidth = 100;
            grid.blockHeight = 50;
            grid.layers = new[] { new GridLayer() };
            // Manhattan distance matches the four-way steps that Walk asserts.
            map.AddComponent<AStarPathFinder>().heuristicType = HeuristicType.Manhattan;
            map.AddComponent<HierarchicalAStarPathFinder>();
            map.AddComponent<PathFinderManager>();
            map.SetActive(true);
            return grid;
        }

        /// <summary>
        /// Every cell of the range is set, so a gap cell closed earlier opens again, and a gapY
        /// outside the range leaves the column fully closed.
        /// </summary>
        static void Wall(CellGrid grid, int x, int fromY, int toY, int gapY)
        {
            // The range is inclusive: Wall(grid, 6, 0, 11, 10) closes x = 6 for y 0 to 11, except
            // y 10.
            for (int y = fromY; y <= toY; y++)
            {
                ((Cell)grid.GetNode(x, y)).Open = y == gapY;
            }
        }

        // Every step moves to a walkable side neighbour; returns the nodes walked.
        static List<INode> Walk(Path<INode> path)
        {
            List<INode> nodes = new List<INode>();
            // Next moves the path's cursor, so a walked path is used up; an empty path yields an
            // empty list.
            while (path.Next())
            {
                INode node = path.CurrentNode.node;
                if (nodes.Count > 0)
                {
                    INode last = nodes[nodes.Count - 1];
                    // A Manhattan distance of exactly 1 rules out diagonal moves, jumps and the
                    // same node twice in a row.
                    Assert.Equal(1, System.Math.Abs(last.Coords.X - node.Coords.X) + System.Math.Abs(last.Coords.Y - node.Coords.Y));
                }
                Assert.True(node.IsWalkable);
                nodes.Add(node);
            }
            return nodes;
        }

        [Fact]
        public void AStarGoesAroundBlockedBlocksAndFindsNoneWhenTheGoalIsWalledIn()
        {
            CellGrid grid = MakeMap(12);
            AStarPathFinder finder = grid.GetComponent<AStarPathFinder>();
            // Column 6 stays open only at (6, 10), so any way from the left half to the right half
            // passes that cell.
            Wall(grid, 6, 0, 11, 10);

            List<INode> nodes = Walk(finder.FindPath(grid.GetNode(1, 1), grid.GetNode(10, 1), false));

            Assert.Equal(new TwoDPoint(1, 1), nodes[0].Coords);
            Assert.Equal(new TwoDPoint(10, 1), nodes[nodes.Count - 1].Coords);
            Assert.Contains(nodes, node => node.Coords == new TwoDPoint(6, 10));

            ((Cell)grid.GetNode(9, 1)).Open = false;
            ((Cell)grid.GetNode(11, 1)).Open = false;
            ((Cell)grid.GetNode(10, 0)).Open = false;
            ((Cell)grid.GetNode(10, 2)).Open = false;
            // (9,1), (11,1), (10,0) and (10,2) are all the goal's side neighbours, so with them
            // closed no path exists and FindPath returns null.
            Assert.Null(finder.FindPath(grid.GetNode(1, 1), grid.GetNode(10, 1), false));
        }

        [Fact]
        public void HierarchicalPathJoinsTheSameBlocksAcrossClusters()
        {
            CellGrid grid = MakeMap(30);
            // The two walls split the 30 by 30 map into three bands, joined only at (15, 27) and
            // (22, 3).
            Wall(grid, 15, 0, 29, 27);
            Wall(grid, 22, 0, 29, 3);
            PathFinderManager manager = PathFinderManager.Instance;
            manager.BuildAbstractGraph(new TwoDRect(0, 0, 30, 30));
            Assert.True(manager.IsInitialized);

            List<INode> nodes = Walk(manager.FindPath(grid.GetNode(2, 3), grid.GetNode(27, 25), false));

            Assert.Equal(new TwoDPoint(2, 3), nodes[0].Coords);
            Assert.Equal(new TwoDPoint(27, 25), nodes[nodes.Count - 1].Coords);
            Assert.Contains(nodes, node => node.Coords == new TwoDPoint(15, 27));
            Assert.Contains(nodes, node => node.Coords == new TwoDPoint(22, 3));

            ((Cell)grid.GetNode(22, 3)).Open = false;
            // The abstract graph is rebuilt after (22, 3) is closed, so x = 22 is now a full wall
            // and the manager finds no path.
            manager.BuildAbstractGraph(new TwoDRect(0, 0, 30, 30));
            Assert.Null(manager.FindPath(grid.GetNode(2, 3), grid.GetNode(27, 25), false));
        }

        [Fact]
        public void CachedPathComesBackForTheSameRequestUntilClearCache()
        {
            CellGrid grid = MakeMap(20);
            PathFinderManager manager = PathFinderManager.Instance;
            manager.BuildAbstractGraph(new TwoDRect(0, 0, 20, 20));
            INode start = grid.GetNode(1, 1);
            INode end = grid.GetNode(18, 1);

            Path<INode> first = manager.FindCachedPath(start, end, false);
            Walk(first);
            // the caller's own offset on its path (as a troop spreading around its block) stays out of the cache
            first.AddOffset(first.Count - 1, new Vector3(10, 5, 0));
            Path<INode> second = manager.FindCachedPath(start, end, false);
            Assert.Equal(first.Count, Walk(second).Count);
            // After Walk, second's current node is its last node, the same index that was given an
            // offset on first; its zero offset shows the cached copy did not take it.
            Assert.Equal(Vector3.zero, second.CurrentNode.offset);

            // The row is walled but the cache still answers, until it is cleared
            Wall(grid, 10, 0, 19, 19);
            manager.BuildAbstractGraph(new TwoDRect(0, 0, 20, 20));
            // The straight row from (1,1) to (18,1) has 18 nodes. With column 10 open only at y
            // 19, a new search would give a longer path, so an equal count means the cached path
            // came back.
            Assert.Equal(first.Count, manager.FindCachedPath(start, end, false).Count);
            manager.ClearCache();
            List<INode> nodes = Walk(manager.FindCachedPath(start, end, false));
            Assert.Contains(nodes, node => node.Coords == new TwoDPoint(10, 19));
        }
    }
}
