using System;
using System.Collections.Generic;
using PridaTor.Utils;
using UnityEngine;

namespace PridaTor.AI.PathFinding
{
    /// <summary>
    /// Base of the path finders. A path finder lies on the GameObject of the grid it searches.
    /// </summary>
    public abstract class PathFinder : MonoBehaviour, IPathFinder
    {
        public event EventHandler Initialized;

        public bool IsInitialized { get; protected set; }

        public List<IGraph> Graphs { get; private set; }

        /// <summary>
        /// The area of the grid searched when no limit is given.
        /// </summary>
        public TwoDRect Rect { get; private set; }

        /// <summary>
        /// The grid searched.
        /// </summary>
        protected IGraph grid;

        protected virtual void Awake()
        {
            Graphs = new List<IGraph>();
            // The Grid on this GameObject is added first, so it becomes the searched grid and sets
            // Rect.
            AddGraph(GetComponent<Grid>());
        }

        public void AddGraph(IGraph graph)
        {
            Graphs.Add(graph);
            // Only the first graph added sets grid and Rect; later graphs are only listed.
            if (grid == null)
            {
                grid = graph;
                Rect = new TwoDRect(0, 0, graph.Width, graph.Height);
            }
        }

        protected void OnInitialized()
        {
            // The event is null when nothing has subscribed.
            if (Initialized != null)
            {
                Initialized(this, EventArgs.Empty);
            }
        }

        public Path<INode> FindPath(INode startNode, INode endNode, bool checkMainBlock)
        {
            // Searches the whole first graph.
            return FindPath(startNode, endNode, checkMainBlock, Rect);
        }

        public abstract Path<INode> FindPath(INode startNode, INode endNode, bool checkMainBlock, TwoDRect limit);
    }
}
