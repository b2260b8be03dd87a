/*
 * Wraps a HierarchicalAStarPathFinder found on the same object, forwarding its Initialized event
 * and its path searches, and keeps a cache of found paths. BuildAbstractGraph resets the finder,
 * builds its graph for a given rectangle and remembers that rectangle as the default limit for
 * later searches. FindCachedPath stores successful results keyed by start node, end node and the
 * checkMainBlock flag, and only ClearCache empties that store. Other code reaches it through a
 * lazily found scene instance.
 */
using System;
using System.Collections.Generic;
using PridaTor.AI.PathFinding;
using PridaTor.Utils;
using UnityEngine;

namespace DG.Managers
{
    using Eppy;
    public class PathFinderManager : MonoBehaviour
    {
        #region EVENTS

        public event EventHandler Initialized;

        #endregion
        
        #region PROPERTIES

        public bool IsInitialized
        {
            get { return pathFinder.IsInitialized; }
        }

        #endregion
        
        #region FIELDS

        private static PathFinderManager pathFinderManager;

        private HierarchicalAStarPathFinder pathFinder;
        
        /// <summary>
        /// Keyed by start node, end node and checkMainBlock; the limit is not part of the key, so
        /// each entry reflects the defaultRect in force when it was stored.
        /// </summary>
        private IDictionary<Tuple<INode, INode, bool>, Path<INode>> cachedPaths;

        private TwoDRect defaultRect;
        #endregion

        #region SINGLETON

        /// <summary>
        /// Looks the component up in the scene on first use and keeps it; yields null when none
        /// exists, and Unity's overloaded null check treats a destroyed instance as null, so the
        /// lookup then runs again.
        /// </summary>
        public static PathFinderManager Instance
        {
            get
            {
                if (pathFinderManager == null)
                {
                    pathFinderManager = FindObjectOfType(typeof (PathFinderManager)) as PathFinderManager;
                }

                return pathFinderManager;
            }
        }

        #endregion

        #region UNITY

        private void Awake()
        {
            // Requires a HierarchicalAStarPathFinder on the same GameObject; Unity runs Awake
            // before OnEnable, so the subscription below finds this set.
            pathFinder = GetComponent<HierarchicalAStarPathFinder>();
            cachedPaths = new Dictionary<Tuple<INode, INode, bool>, Path<INode>>();
        }

        private void OnEnable()
        {
            pathFinder.Initialized += PathFinderInitialized;
        }

        private void OnDisable()
        {
            pathFinder.Initialized -= PathFinderInitialized;
        }

        #endregion
        
        #region HANDLERS

        private void PathFinderInitialized(object sender, EventArgs e)
        {
            if (Initialized != null)
            {
                Initialized(this, EventArgs.Empty);
            }
        }

        #endregion

        #region METHODS

        public void BuildAbstractGraph(TwoDRect limit)
        {
            // Stored before the build so that FindPath calls without a limit, and FindCachedPath,
            // search within this rectangle.
            defaultRect = limit;
            pathFinder.Reset();
            pathFinder.BuildAbstractGraph(limit);
        }

        public Path<INode> FindPath(INode startNode, INode endNode, bool checkMainBlock)
        {
            // Until BuildAbstractGraph has run, defaultRect still holds its default value.
            return pathFinder.FindPath(startNode, endNode, checkMainBlock, defaultRect);
        }
        
        public Path<INode> FindPath(INode startNode, INode endNode, bool checkMainBlock, TwoDRect limit)
        {
            return pathFinder.FindPath(startNode, endNode, checkMainBlock, limit);
        }

        public Path<INode> FindCachedPath(INode startNode, INode endNode, bool checkMainBlock)
        {
            Path<INode> path;
            Tuple<INode, INode, bool> pathTuple = new Tuple<INode, INode, bool>(startNode, endNode, checkMainBlock);

            if (cachedPaths.TryGetValue(pathTuple, out path))
            {
                // A hit returns a new Path built from the stored one, so callers never receive the
                // cached instance itself.
                path = new Path<INode>(path);
            }
            else
            {
                path = FindPath(startNode, endNode, checkMainBlock);

                // Null results are not stored, so a search that found nothing is run again on
                // every call.
                if (path != null)
                {
                    cachedPaths.Add(pathTuple, new Path<INode>(path));
                }
            }

            return path;
        }

        public void ClearCache()
        {
            cachedPaths.Clear();
        }

        #endregion
    }
}
