using DG.Core;
using DG.Model;

using Zenrorel.Core;

using PridaTor.AI.PathFinding;
using PridaTor.Utils;

using UnityEngine;

namespace DG.Gameplay
{
    /// <summary>
    /// Component which allows to move along a path in a strict linear way.
    /// </summary>
    [RequireComponent(typeof(StatsComponent))]
    [RequireComponent(typeof(MapPositionComponent))]
    public class LinearMovementComponent : MovementComponent<Vector3>
    {
        /// <summary>
        /// Default position offset.
        /// </summary>
        public Vector3 defaultOffset;

        /// <summary>
        /// Map model.
        /// </summary>
        private MapModel mapModel;
        #region Methods

        /// <summary>
        /// Starts the movement along the specified array transforms. Through their positions, the path is set.
        /// </summary>
        /// <param name="path">Map nodes composing the path.</param>
        public void Move(Transform[] path)
        {
            // Positions are read once here, so moving these transforms later does not change the
            // path being followed.
            int size = path.Length;
            Vector3[] _path = new Vector3[size];
            for (int i = 0; i < size; i++)
            {
                _path[i] = path[i].position;
            }
            Move(_path);
        }

        protected override void InitComponent()
        {
            base.InitComponent();
            mapModel = DataManager.Instance.Get<MapModel>();
        }

        /// <summary>
        /// Starts the movement along the specified array of positions. Through the specified position, the path is set.
        /// </summary>
        /// <param name="path">Positions composing the path.</param>
        public void Move(Vector3[] path)
        {
            //recording
            RecordMoveAction(path);
            
            // An empty array still becomes a path; the next step then finds no node and completes
            // the move at once.
            Path = new Path<Vector3>(path);

            Vector3 position;
            // Next must run before the first node is read, so this call also advances the path
            // onto its first node.
            if (GetNextPosition(out position))
            {
                UpdateMovementPositions(position);
                IsMoving = true;
                RaiseMoveStarted();
            }
            else
            {
                // The move-complete handling runs without a matching move-started event.
                OnMoveCompleted();
            }
        }

        /// <summary>
        /// Records a move action.
        /// </summary>
        /// <param name="path">Positions composing the path.</param>
        private void RecordMoveAction(Vector3[] path)
        {
            // Coordinates are recorded as given, before any node or default offset is added, and
            // offsets are stored as zeros.
            if (ItemBehaviour.IsRecording)
            {
                int size = path.Length;
                MoveAction[] moveActions = new MoveAction[size];
                for (int i = 0; i < size; i++)
                {
                    moveActions[i] = new MoveAction();
                    moveActions[i].Coords = new float[] { path[i].x, path[i].y, path[i].z };
                    moveActions[i].Offset = new float[] { 0, 0, 0 };
                }
                ItemBehaviour.RecordAction("Move", moveActions);
            }
        }

        /// <summary>
        /// Plays a move action.
        /// </summary>
        /// <param name="moveActions">Move actions.</param>
        public void PlayMoveAction(MoveAction[] moveActions)
        {
            int size = moveActions.Length;
            Vector3[] path = new Vector3[size];
            for (int i = 0; i < size; i++)
            {
                // Only Coords is read back, and each entry needs at least three values; the stored
                // Offset is ignored.
                path[i] = new Vector3(moveActions[i].Coords[0], moveActions[i].Coords[1], moveActions[i].Coords[2]);
            }
            // If recording is active, this replayed move is recorded again.
            Move(path);
        }
        
        /// <summary>
        /// Starts the movement towards the specified position.
        /// </summary>
        /// <param name="targetPosition">Target position.</param>
        public void Move(Vector3 targetPosition)
        {
            // Clearing the path means no further position follows this target, and this
            // single-target move is not recorded.
            Path = null;
            UpdateMovementPositions(targetPosition);
            IsMoving = true;
            RaiseMoveStarted();
        }

		/// <summary>
		/// Gets the next position.
		/// </summary>
		/// <returns><b>true</b>, if there is a new position, <b>false</b> otherwise.</returns>
		/// <param name="position">Next position.</param>
		protected override bool GetNextPosition(out Vector3 position)
        {
            position = Vector3.zero;
            if (Path != null)
            {
                bool hasNext = Path.Next();
                if (hasNext)
                {
                    // Example: node (2,0,3) plus offset (0,0.5,0) plus default offset (0,1,0)
                    // gives (2,1.5,3).
                    position = Path.CurrentNode.node + Path.CurrentNode.offset + defaultOffset;
                }
                return hasNext;
            }
            return false;
        }
        
        /// <summary>
        /// Updates the item position.
        /// </summary>
        protected override void UpdateItemPosition()
        {
            int x, y;
            // Off-map positions leave the last known node coordinates unchanged.
            if (mapModel.Map.GetNodeAtPosition(transform.position, out x, out y))
            { mapPositionComponent.NodeCoords = new TwoDPoint(x, y); }
        }
		
        #endregion
    }
}
