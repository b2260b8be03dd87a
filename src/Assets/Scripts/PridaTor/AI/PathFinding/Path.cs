using System.Collections.Generic;
using UnityEngine;

namespace PridaTor.AI.PathFinding
{
    /// <summary>
    /// An ordered list of nodes (each one with a position offset), walked with a cursor.
    /// The cursor starts before the first node: call Next() to move onto it.
    /// </summary>
    public class Path<T>
    {
        /// <summary>
        /// A node of the path and the offset to apply to its position.
        /// </summary>
        public struct PathNode
        {
            public T node;
            public Vector3 offset;
        }

        private List<PathNode> nodes;
        private int current;

        public Path()
        {
            nodes = new List<PathNode>();
            // At -1 the cursor sits before the first node until Next() moves it.
            current = -1;
        }

        public Path(T[] path) : this()
        {
            for (int i = 0; i < path.Length; i++)
            {
                Add(path[i]);
            }
        }

        /// <summary>
        /// Copies the nodes of another path. The copy has its own cursor, rewound.
        /// </summary>
        public Path(Path<T> path) : this()
        {
            nodes.AddRange(path.nodes);
            // Distance is copied, not recomputed.
            Distance = path.Distance;
        }

        public int Count
        {
            get { return nodes.Count; }
        }

        /// <summary>
        /// The node under the cursor.
        /// </summary>
        public PathNode CurrentNode
        {
            // Throws while the cursor is at -1, that is before the first Next() and after
            // Rewind().
            get { return nodes[current]; }
        }

        /// <summary>
        /// Length of the path, from the first node to the last one.
        /// </summary>
        public float Distance { get; private set; }

        /// <summary>
        /// Part of the path already walked, from 0 (cursor not moved) to 1 (cursor on the last node).
        /// </summary>
        public float Coverage
        {
            // Counts current + 1 nodes reached out of Count: 4 nodes with the cursor on the second
            // give 2 / 4 = 0.5. An empty path gives 0.
            get { return nodes.Count > 0 ? (float)(current + 1) / nodes.Count : 0; }
        }

        public void Add(T node)
        {
            Add(node, Vector3.zero);
        }

        public void Add(T node, Vector3 offset)
        {
            if (nodes.Count > 0)
            {
                // Each node adds its step from the previous one. Offsets never enter Distance,
                // neither here nor in AddOffset.
                Distance += StepDistance(nodes[nodes.Count - 1].node, node);
            }
            PathNode pathNode = new PathNode();
            pathNode.node = node;
            pathNode.offset = offset;
            nodes.Add(pathNode);
        }

        public void AddOffset(int index, Vector3 offset)
        {
            // PathNode is a struct, so the list hands back a copy that has to be written back.
            PathNode pathNode = nodes[index];
            pathNode.offset += offset;
            nodes[index] = pathNode;
        }

        /// <summary>
        /// Moves the cursor onto the next node.
        /// </summary>
        /// <returns><c>false</c> when there is no next node.</returns>
        public bool Next()
        {
            if (current + 1 < nodes.Count)
            {
                ++current;
                return true;
            }
            // At the end the cursor stays on the last node.
            return false;
        }

        public void Rewind()
        {
            current = -1;
        }

        private static float StepDistance(T from, T to)
        {
            // INode steps use the Euclidean distance, Vector3 steps are measured here, and any
            // other T adds 0.
            INode fromNode = from as INode;
            if (fromNode != null)
            {
                return fromNode.GetDistance((INode)to, HeuristicType.Euclidean);
            }
            if (from is Vector3)
            {
                // T is unconstrained, so the cast to Vector3 has to go through object.
                Vector3 delta = (Vector3)(object)to - (Vector3)(object)from;
                return (float)System.Math.Sqrt(delta.x * delta.x + delta.y * delta.y + delta.z * delta.z);
            }
            return 0;
        }
    }
}
