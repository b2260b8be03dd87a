/*
 * Builds and owns the node arrays of an isometric map as a Unity component. Awake computes the map
 * offset and sets up each layer: it gives the layer a GameObject and a Z depth, then fills a
 * mapWidth by mapHeight node array through the subclass's NodeFactory. OnDestroy resets every node
 * of every layer. Lookups and conversions between positions and cells read layer 0 only, and
 * GetNodePosition and GetNodeAtPosition are inverse diamond projections.
 */
using PridaTor.Utils;
using System;
using UnityEngine;

namespace PridaTor.AI.PathFinding
{
    public abstract class Grid : MonoBehaviour, IGraph
    {
        private static float nodeZOffset = 0.000001f;

        public GridLayer[] layers;
        public int mapWidth;
        public int mapHeight;
        public int blockWidth;
        public int blockHeight;
        public bool centerTheMap;

        private int mapOffsetX;
        private int mapOffsetY;

        private INode[][,] nodes;

        public int Width
        {
            get { return mapWidth; }
        }

        public int Height
        {
            get { return mapHeight; }
        }

        private void Awake()
        {
            if (centerTheMap)
            {
                mapOffsetX = 0;
                mapOffsetY = (blockHeight * mapHeight) / 2;
            }
            else
            {
                mapOffsetX = 0;
                mapOffsetY = 0;
            }

            int size = layers.Length;

            nodes = new INode[size][,];

            for (int i = 0; i < size; ++i)
            {
                // Each layer sits one offset per map cell further toward negative Z than the one
                // before. A 100 by 100 map puts layer 2 at -(10000 * 2) * 0.000001 = -0.02.
                float baseZValue = -(mapWidth * mapHeight * i) * nodeZOffset;

                // A layer with no GameObject assigned gets a new child named after its index.
                if (layers[i].gameObject == null)
                {
                    GameObject layerGO = new GameObject("layer" + i);
                    layerGO.transform.parent = gameObject.transform;
                    layers[i].gameObject = layerGO;
                }

                layers[i].gameObject.transform.localPosition = new Vector3(layers[i].gameObject.transform.localPosition.x, layers[i].gameObject.transform.localPosition.y, baseZValue);
                layers[i].zValue = baseZValue;

                CreateLayer(i);
            }
        }

        private void OnDestroy()
        {
            int size = layers.Length;

            for (int i = 0; i < size; ++i)
            {
                for (int x = 0; x < mapWidth; ++x)
                {
                    for (int y = 0; y < mapHeight; ++y)
                    {
                        nodes[i][x, y].Reset();
                    }
                }
            }
        }

        private void CreateLayer(int layerIndex)
        {
            nodes[layerIndex] = new INode[mapWidth, mapHeight];
            for (int x = 0; x < mapWidth; ++x)
            {
                for (int y = 0; y < mapHeight; ++y)
                {
                    nodes[layerIndex][x, y] = NodeFactory(this, new TwoDPoint(x, y));
                }
            }
        }

        public bool NodeExists(int x, int y)
        {
            // Valid cells are 0 to mapWidth-1 and 0 to mapHeight-1; GetNode returns null outside
            // this range.
            return 0 <= x && x < mapWidth && 0 <= y && y < mapHeight;
        }

        public INode[,] GetNodes()
        {
            return this.nodes[0];
        }

        public INode GetNode(int x, int y)
        {
            if (this.NodeExists(x, y))
            {
                return this.nodes[0][x, y];
            }
            return null;
        }

        public bool GetNodeAtPosition(Vector3 position, out int blockX, out int blockY)
        {
            position.x -= this.mapOffsetX;
            position.y -= this.mapOffsetY;

            // blockWidth and blockHeight are ints, so each half is an integer division before the
            // float division.
            position.x /= (this.blockWidth / 2);
            position.y /= (this.blockHeight / 2);

            // With blockWidth 64, blockHeight 32 and zero offsets, position (-32, -48) scales to
            // (-1, -3). That gives blockX = floor(4/2) = 2 and blockY = floor(2/2) = 1, the same
            // cell that GetNodePosition(2, 1) places at that position.
            blockX = (int)Mathf.Floor(-(position.x + position.y) / 2);
            blockY = (int)Mathf.Floor((position.x - position.y) / 2);

            return this.NodeExists(blockX, blockY);
        }

        public Vector3 GetNodePosition(int x, int y)
        {
            int blockHalfWidth = this.blockWidth / 2;
            int blockHalfHeight = this.blockHeight / 2;

            // A step of +1 in x moves half a block left and down; a step of +1 in y moves half a
            // block right and down.
            return new Vector3(-(x - y) * blockHalfWidth + this.mapOffsetX, -(x + y) * blockHalfHeight + this.mapOffsetY);
        }

        /// <summary>
        /// Called once per cell of every layer during Awake, with that cell's coordinates.
        /// </summary>
        protected abstract INode NodeFactory(IGraph grid, TwoDPoint coord);
    }

    [Serializable]
    public class GridLayer
    {
        public GameObject gameObject;
        public float zValue;
    }
}
