/*
 * Builds waypoints from the map's block grid: each activated block becomes a WayPoint linked to
 * the neighbour cells its direction flags point to. The node array is read once in the
 * constructor, while width and height are read from MapModel on each use. FindWayPoints drives the
 * scan, and ComputeWayPoints decides which offsets to try, handing each one to CheckBlockWayPoint,
 * which bounds-checks the target and adds the link. Diagonal links are tried only when both
 * adjacent directions are set and the diagonal cell has a different ParentNode.
 */
using System.Collections.Generic;
using DG.Core;
using DG.Model;
using DG.Utils;
using PridaTor.AI.PathFinding;
using PridaTor.Utils;
using UnityEngine;
using Zenrorel.Core;

namespace DG.Gameplay
{
    public class WayPointFinder
    {
        private INode[,] blocks;
        public WayPointFinder(int layer)
        {
            blocks = Singleton<DataManager>.Instance.Get<MapModel>().Map.GetNodes();
        }

        public List<WayPoint> FindWayPoints()
        {
            List<WayPoint> wayPoints = new List<WayPoint>();

            Block block;
            // Cells are scanned column by column, x outer and y inner. HasWayPoint, a linear
            // search of the list so far, keeps a coordinate from being added twice.
            for (int i = 0; i < Singleton<DataManager>.Instance.Get<MapModel>().Map.mapWidth; i++)
            {
                for (int j = 0; j < Singleton<DataManager>.Instance.Get<MapModel>().Map.mapHeight; j++)
                {
                    block = (Block)blocks[i, j];
                    bool N, W, S, E;
                    if (block.State == Block.BlockState.Activated && IsWayPoint(block, out N, out W, out S, out E))
                    {
                        if (!HasWayPoint(wayPoints, i, j))
                        {
                            WayPoint blockWayPoint;
                            ComputeWayPoints(i, j, N, W, S, E, out blockWayPoint);
                            wayPoints.Add(blockWayPoint);
                        }
                    }
                }
            }

            return wayPoints;
        }

        private bool HasWayPoint(List<WayPoint> wayPoints, int x, int y)
        {
            int length = wayPoints.Count;
            for (int i = 0; i < length; i++)
            {
                if (wayPoints[i].Coords.X == x && wayPoints[i].Coords.Y == y)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Decodes the block's own direction flags and delegates with its coordinates.
        /// </summary>
        private void ComputeWayPoints(Block block, out WayPoint blockWayPoint)
        {
            Directions.Direction pathDirections = block.Directions;
            bool N = ((1 & (int)pathDirections) == 1);
            bool W = ((2 & (int)pathDirections) == 2);
            bool S = ((4 & (int)pathDirections) == 4);
            bool E = ((8 & (int)pathDirections) == 8);

            ComputeWayPoints(block.Coords.X, block.Coords.Y, N, W, S, E, out blockWayPoint);
        }

        private void ComputeWayPoints(int x, int y, bool N, bool W, bool S, bool E, out WayPoint blockWayPoint)
        {
            // The WayPoint is created here, so the last overload only has to add links to it.
            blockWayPoint = new WayPoint(new TwoDPoint(x, y));
            ComputeWayPoints(x, y, N, W, S, E, blockWayPoint);
        }

        private void ComputeWayPoints(int x, int y, bool N, bool W, bool S, bool E, WayPoint blockWayPoint)
        {
            int offsetX, offsetY;
            // Straight offsets per flag: N is (0,-1), W (1,0), S (0,1) and E (-1,0).
            if (N)
            {
                offsetX = 0;
                offsetY = -1;
                CheckBlockWayPoint(blockWayPoint, x, y, offsetX, offsetY);
            }
            if (W)
            {
                offsetX = 1;
                offsetY = 0;
                CheckBlockWayPoint(blockWayPoint, x, y, offsetX, offsetY);
            }
            if (S)
            {
                offsetX = 0;
                offsetY = 1;
                CheckBlockWayPoint(blockWayPoint, x, y, offsetX, offsetY);
            }
            if (E)
            {
                offsetX = -1;
                offsetY = 0;
                CheckBlockWayPoint(blockWayPoint, x, y, offsetX, offsetY);
            }
            // A diagonal combines the two straight offsets, so N with W gives (1,-1). For block
            // (5,5) with N and W set, (5,4) and (6,5) are checked, and (6,4) too when its
            // ParentNode differs.
            if (N && W)
            {
                offsetX = 1;
                offsetY = -1;
                if (!CheckSameMainBlock(x, y, offsetX, offsetY))
                {
                    CheckBlockWayPoint(blockWayPoint, x, y, offsetX, offsetY);
                }
            }
            if (S && W)
            {
                offsetX = 1;
                offsetY = 1;
                if (!CheckSameMainBlock(x, y, offsetX, offsetY))
                {
                    CheckBlockWayPoint(blockWayPoint, x, y, offsetX, offsetY);
                }
            }
            if (S && E)
            {
                offsetX = -1;
                offsetY = 1;
                if (!CheckSameMainBlock(x, y, offsetX, offsetY))
                {
                    CheckBlockWayPoint(blockWayPoint, x, y, offsetX, offsetY);
                }
            }
            if (N && E)
            {
                offsetX = -1;
                offsetY = -1;
                if (!CheckSameMainBlock(x, y, offsetX, offsetY))
                {
                    CheckBlockWayPoint(blockWayPoint, x, y, offsetX, offsetY);
                }
            }
        }

        /// <summary>
        /// True only when both cells hold nodes and share a ParentNode, so a diagonal inside one
        /// parent gets no link. Both coordinates must lie inside the node array.
        /// </summary>
        private bool CheckSameMainBlock(int blockX, int blockY, int offsetX, int offsetY)
        {
            return (blocks[blockX, blockY] != null &&
				    blocks[blockX + offsetX, blockY + offsetY] != null && 
				    blocks[blockX, blockY].ParentNode == blocks[blockX + offsetX, blockY + offsetY].ParentNode
            );
        }

        private void CheckBlockWayPoint(WayPoint blockWayPoint, int blockX, int blockY, int offsetX, int offsetY)
        {
            bool isWayPoint = false;
            // The coordinates move to the target cell before the bounds check, so a neighbour
            // outside the map adds no link.
            blockX = blockX + offsetX;
            blockY = blockY + offsetY;
            //Needed in case we are in the middle search precalculations
            if (0 <= blockX && blockX < Singleton<DataManager>.Instance.Get<MapModel>().Map.mapWidth &&
                0 <= blockY && blockY < Singleton<DataManager>.Instance.Get<MapModel>().Map.mapHeight)
            {
                Block block = (Block)blocks[blockX, blockY];
                // The walk stops at the first cell that is not activated or that IsWayPoint
                // accepts. Only an accepted activated cell gets linked, so an inactive neighbour
                // adds nothing.
                while (block.State == Block.BlockState.Activated &&
                    !(isWayPoint = IsWayPoint(block)))
                {
                    blockX = blockX + offsetX;
                    blockY = blockY + offsetY;
                    block = (Block)blocks[blockX, blockY];
                }
                if (isWayPoint)
                {
                    blockWayPoint.AddLink(new TwoDPoint(blockX, blockY));
                }
            }
        }

        /// <summary>
        /// Overload that discards the decoded direction flags.
        /// </summary>
        private bool IsWayPoint(Block block)
        {
            bool N, W, S, E;
            return this.IsWayPoint(block, out N, out W, out S, out E);
        }

        private bool IsWayPoint(Block block, out bool N, out bool W, out bool S, out bool E)
        {
            // Fills the four outs from the flag bits N 1, W 2, S 4, E 8; the returned value does
            // not depend on the flags.
            Directions.Direction pathDirections = block.Directions;
            N = ((1 & (int)pathDirections) == 1);
            W = ((2 & (int)pathDirections) == 2);
            S = ((4 & (int)pathDirections) == 4);
            E = ((8 & (int)pathDirections) == 8);
            return true;
        }
    }
}
