/*
 * Moves an item over the map grid along a path of nodes, feeding one target position at a time to
 * the MovementComponent base and writing the item's node coordinates back as it moves. Move starts
 * a path and, while the item is recording, stores it as MoveActions; PlayMoveAction turns such a
 * recording back into a path and moves along it again.
 */
using DG.Model;
using DG.VO;
using PridaTor.AI.PathFinding;
using PridaTor.Utils;
using DG.Core;
using UnityEngine;
using Zenrorel.Core;
using Zenrorel.Net;

namespace DG.Gameplay
{
    [RequireComponent(typeof(StatsComponent))]
    [RequireComponent(typeof(MapPositionComponent))]
    public class GridMovementComponent : MovementComponent<INode>
    {
        private MapModel mapModel;

        protected override void InitComponent()
        {
            base.InitComponent();
            mapModel = Singleton<DataManager>.Instance.Get<MapModel>();
        }

        public void Move(Path<INode> path)
        {
            // Recording walks the whole path and rewinds it, so GetNextPosition below still begins
            // at the first node.
            RecordMoveAction(path);
            Path = path;

            Vector3 nextPosition;
            if (GetNextPosition(out nextPosition))
            {
                UpdateMovementPositions(nextPosition);
                IsMoving = true;
                RaiseMoveStarted();
            }
            else
            {
                // An empty path completes at once, without raising MoveStarted.
                OnMoveCompleted();
            }
        }

        private void RecordMoveAction(Path<INode> path)
        {
            if (ItemBehaviour.IsRecording)
            {
                // The array is sized from path.Count, and each Next call fills one slot.
                MoveAction[] moveActions = new MoveAction[path.Count];
                int i = 0;

                while (path.Next())
                {
                    moveActions[i] = new MoveAction();
                    moveActions[i].Coords = new float[2] { path.CurrentNode.node.Coords.X, path.CurrentNode.node.Coords.Y };
                    moveActions[i].Offset = new float[3] { path.CurrentNode.offset.x, path.CurrentNode.offset.y, path.CurrentNode.offset.z };
                    i++;
                }
                path.Rewind();
                ItemBehaviour.RecordAction("Move", moveActions);
            }
        }

        public void PlayMoveAction(MoveAction[] moveActions)
        {
            Path<INode> path = new Path<INode>();
            for (int i = 0, l = moveActions.Length; i < l; i++)
            {
                // Recorded floats are cast back to block coordinates; the replay goes through
                // Move, so it is recorded again if recording is on.
                path.Add(mapModel.GetBlock((int)moveActions[i].Coords[0], (int)moveActions[i].Coords[1]), new Vector3(moveActions[i].Offset[0], moveActions[i].Offset[1], moveActions[i].Offset[2]));
            }
            this.Move(path);
        }

        protected override bool GetNextPosition(out Vector3 position)
        {
            position = Vector3.zero;
            
            if (Path != null && Path.Next())
            {
                // When the node is the one the item already occupies, its current position is
                // kept, so movement starts from where it stands instead of snapping to the block
                // centre.
                if (ItemBehaviour.MapPositionComponent.NodeCoords == Path.CurrentNode.node.Coords)
                {
                    position = ItemBehaviour.transform.position;
                }
                else
                {
                    position = mapModel.GetBlockPosition(Path.CurrentNode.node.Coords.X, Path.CurrentNode.node.Coords.Y, 1) + Path.CurrentNode.offset;
                }
                
                return true;
            }

            return false;
        }
        
        protected override void UpdateItemPosition()
        {
            int x, y;
            // Coordinates change only when the position maps to a node, and z is reset to 0 on
            // each such update.
            if (mapModel.Map.GetNodeAtPosition(transform.position, out x, out y))
            {
                mapPositionComponent.NodeCoords = new TwoDPoint(x, y);
                transform.position = new Vector3(transform.position.x, transform.position.y, 0);
            }
        }
    }
}
