using System;
using DG.Utils;
using UnityEngine;

namespace PridaTor.AI.PathFinding
{
    public class HierarchicalAStarGraph : IGraph
    {
        public HierarchicalAStarGraph(int width, int height)
        {
            Width = width;
            Height = height;

            // There is one cluster per grid cell. Each cluster is initialised with this graph and
            // its own cell as coords.
            clusters = new HierarchicalAStarCluster[width, height];

            for (int i = 0; i < Width; i++)
            {
                for (int j = 0; j < Height; j++)
                {
                    clusters[i, j] = new HierarchicalAStarCluster();
                    clusters[i, j].Init(this, new Utils.TwoDPoint(i, j));
                }
            }
        }

        private HierarchicalAStarCluster[,] clusters;

        /// <summary>
        /// Accesseur permettant de récuperer la largeur de la grille.
        /// La grille étant linguistiquement la combinaison de la carte et des clusters, il y a pour chaque case de la grille 
        /// un cluster. Donc la largeur (nombre de case en X) est la meme que celle de la carte.
        /// </summary>
        public int Width { get; private set; }

        /// <summary>
        /// Accesseur permettant de récuperer la hauteur de la grille.
        /// La grille étant linguistiquement la combinaison de la carte et des clusters, il y a pour chaque case de la grille 
        /// un cluster. Donc la hauteur (nombre de case en Y) est la meme que celle de la carte.
        /// </summary>
        public int Height { get; private set; }

        public INode GetNode(int x, int y)
        {
            // There is no bounds check, so coordinates outside Width by Height throw from the
            // array access.
            return clusters[x, y];
        }

        public bool GetNodeAtPosition(Vector3 position, out int blockX, out int blockY)
        {
            throw new Exception("Unable to get node");
        }

        public Vector3 GetNodePosition(int x, int y)
        {
            throw new Exception("Unable to get node");
        }

        public INode[,] GetNodes()
        {
            throw new Exception("Unable to get nodes");
        }

        public bool NodeExists(int x, int y)
        {
            throw new Exception("Unable to get node");
        }

        /// <summary>
        /// Resets every cluster in place. The array and its cluster objects are kept, so references
        /// held elsewhere still point at the same clusters.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < Width; i++)
            {
                for (int j = 0; j < Height; j++)
                {
                    clusters[i, j].Reset();
                }
            }
        }
    }
}
