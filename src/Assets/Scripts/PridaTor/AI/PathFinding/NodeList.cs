/*
 * Node collections for the A* search. NodeList answers membership from a hash set and keeps a
 * running count; FindPath uses it as the closed set. SortedNodeList adds a list held in ascending
 * F order for the open set: RemoveFirst pops the lowest F, and Contains still answers from the
 * hash set. NodesTree sorts nodes into a square grid of hash sets according to their coordinates.
 */
using PridaTor.Collections;
using System;
using System.Collections.Generic;

namespace PridaTor.AI.PathFinding
{
    /// <summary>
    /// A class that stores the nodes.
    /// </summary>
    internal class NodeList<T> where T : INode
    {
        public NodeList()
        {
            this.hashSet = new HashSet<T>();
            this.Count = 0;
        }

        protected HashSet<T> hashSet;

        public int Count
        {
            get;
            protected set;
        }

        public virtual void Add(T node)
        {
            this.hashSet.Add(node);
            this.Count += 1;
        }

        public virtual bool Contains(T node)
        {
            return this.hashSet.Contains(node);
        }

        public virtual void Clear()
        {
            this.hashSet.Clear();
            this.Count = 0;
        }
    }

    internal class SortedNodeList<T> : NodeList<T> where T : INode
    {
        protected List<T> list;

        public SortedNodeList()
        {
            this.list = new List<T>();
        }

        /// <summary>
        /// The list indexer throws ArgumentOutOfRangeException on an empty list, so callers must
        /// check Count first, as FindPath's loop does.
        /// </summary>
        public T RemoveFirst()
        {
            T firstElement = this.list[0];

            this.list.RemoveAt(0);
            this.hashSet.Remove(firstElement);

            this.Count -= 1;

            return firstElement;
        }

        /// <summary>
        /// Appends without ordering, so F order holds only if node's F is not below the last entry.
        /// FindPath uses it only for the start node on an empty list.
        /// </summary>
        public override void Add(T node)
        {
            base.Add(node);

            this.list.Add(node);
        }

        public override void Clear()
        {
            base.Clear();

            this.list.Clear();
        }

        /// <summary>
        /// Binary search for the insertion point; equal F inserts before the match. With F values
        /// [2, 5, 5, 8], inserting 6 moves low from 0 to 2 to 3, then high drops to 2, so it goes
        /// at index 3: [2, 5, 5, 6, 8]. Inserting 5 hits mid 1 and goes at index 1.
        /// </summary>
        public void AddDichotomic(T node)
        {
            int low = 0;
            int high = this.Count - 1;

            int mid = 0;

            while (low <= high)
            {
                mid = (low + high) / 2;

                if (node.F < this.list[mid].F)
                {
                    high = mid - 1;
                }
                else if (node.F > this.list[mid].F)
                {
                    low = mid + 1;
                }
                else
                {
                    low = mid;
                    break;
                }
            }

            this.list.Insert(low, node);
            this.hashSet.Add(node);
            this.Count += 1;
        }
    }

    internal class NodesTree<T> where T : INode
    {
        private HashSet<T>[,] nodesTree;
        private int treeSize;
        private int numberOfItemsByChunck;

        public NodesTree(int size, int treeSize)
        {
            this.nodesTree = new HashSet<T>[treeSize, treeSize];
            // Cells per bucket side, rounded up. With size 100 and treeSize 8 it is ceil(12.5) =
            // 13, so node (27, 99) lands in bucket (2, 7).
            this.numberOfItemsByChunck = (int)UnityEngine.Mathf.Ceil((float)size / (float)treeSize);
            for (int y = 0; y < treeSize; ++y)
            {
                for (int x = 0; x < treeSize; ++x)
                {
                    this.nodesTree[x, y] = new HashSet<T>();
                }
            }

            this.treeSize = treeSize;
        }

        public void Add(T node)
        {
            // Coordinates must lie in 0 to size-1 for the bucket index to stay below treeSize;
            // otherwise the array access throws.
            int cX = node.Coords.X / this.numberOfItemsByChunck;
            int cY = node.Coords.Y / this.numberOfItemsByChunck;

            this.nodesTree[cX, cY].Add(node);
        }

        public void Remove(T node)
        {
            int cX = node.Coords.X / this.numberOfItemsByChunck;
            int cY = node.Coords.Y / this.numberOfItemsByChunck;

            this.nodesTree[cX, cY].Remove(node);
        }
    }
}
