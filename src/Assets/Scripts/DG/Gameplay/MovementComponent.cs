using PridaTor.AI.PathFinding;

using UnityEngine;
using System;
using DG.Utils;
using DG.Model;

namespace DG.Gameplay
{
    /// <summary>
    /// Abstract base class for components which represent different movements kinds.
    /// </summary>
    /// <typeparam name="T">Type of node along the path.</typeparam>
    [RequireComponent(typeof(MapPositionComponent))]
    [RequireComponent(typeof(StatsComponent))]
    public abstract class MovementComponent<T> : BaseItemUpdatableComponent
    {
        #region Variables Declaration		
		/// <summary>
        /// Item stats component.
        /// </summary>
        protected StatsComponent statsComponent;

        /// <summary>
        /// Map position component.
        /// </summary>
        protected MapPositionComponent mapPositionComponent;

        /// <summary>
        /// Distance to travel.
        /// </summary>
        protected float moveDistance;

        /// <summary>
        /// Covered distance.
        /// </summary>
        protected float movementCovered;

		
		/// <summary>
        /// Position of item before movement starts.
        /// </summary>
        protected Vector3 fromPosition;

        /// <summary>
        /// Position of the item at the end of the movement.
        /// </summary>
        protected Vector3 toPosition;
		
        private tk2dSprite shadow;
		
        #endregion

        #region Properties

        /// <summary>
        /// Gets the path along which item is walking to destination.
        /// </summary>
        /// <value>The path.</value>
        public Path<T> Path { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether this instance is moving.
        /// </summary>
        /// <value><c>true</c> if this instance is moving; otherwise, <c>false</c>.</value>
        public bool IsMoving { get; protected set; }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when a movement is started.
        /// </summary>
        public event EventHandler MoveStarted;

        /// <summary>
        /// Occurs when the movement is stopped.
        /// </summary>
        public event EventHandler MoveStopped;

        /// <summary>
        /// Occurs when a movement step is completed.
        /// </summary>
        public event EventHandler MoveStepCompleted;

        /// <summary>
        /// Occurs when the movement is completed.
        /// </summary>
        public event EventHandler MoveCompleted;

        #endregion

        #region Methods

        protected override void InitComponent()
        {
            // Init Reference Variables
            statsComponent = gameObject.GetComponent<StatsComponent>();
            mapPositionComponent = gameObject.GetComponent<MapPositionComponent>();

            // Init Movement Variables
            moveDistance = 0;
            movementCovered = 0;
            Path = null;
            fromPosition = Vector3.zero;
            toPosition = Vector3.zero;

            // Init Movement State
            IsMoving = false;
            // Interval for UpdateComponent calls, kept by the base class.
            updateRate = 0.025f;
        }
        
        /// <summary>
        /// Gets the next position.
        /// </summary>
        /// <returns><b>true</b>, if there is a new position, <b>false</b> otherwise.</returns>
        /// <param name="position">Next position.</param>
        protected abstract bool GetNextPosition(out Vector3 position);
        
        /// <summary>
        /// Updates the movement positions.
        /// </summary>
        /// <param name="targetPosition">Position.</param>
        protected void UpdateMovementPositions(Vector3 targetPosition)
        {
            // Update Movement Variables
            fromPosition = transform.position;
            toPosition = targetPosition;
			
			if(statsComponent.movementType == MovementType.Air){
				// Air units use a fixed order of 12001. Ground units use 10000 minus the target y,
				// plus 2; e.g. y = 300 gives 9702, and a lower y draws in front.
				transform.gameObject.GetComponent<tk2dSprite>().SortingOrder = 12001;
			}
			else{
				transform.gameObject.GetComponent<tk2dSprite>().SortingOrder = (int)(10000f - toPosition.y)+2;
			}
			
            // The "Shadow" child is optional. The lookup is retried on each step until found, then
            // cached.
            if(shadow == null)
            {
				Transform shadowContainer = transform.Find("Shadow");
				if(shadowContainer != null) { shadow = shadowContainer.gameObject.GetComponent<tk2dSprite>(); }
			}
			if(shadow != null)
			{ shadow.SortingOrder = (int)(10000f - toPosition.y)+1; }
			
			// z is zeroed so distance and interpolation are 2D. It also puts the transform at z =
			// 0 as it moves.
			fromPosition.z = 0;
			toPosition.z = 0;
			
            // From (0,0) to (30,40) this is 50.
            moveDistance = Vector2.Distance(fromPosition, toPosition);
            movementCovered = 0;
            
			// Set New Movement Properties
            mapPositionComponent.directions = Directions.GetDirectionsFromPosition(fromPosition, toPosition);            
        }

        /// <summary>
        /// Updates the item position.
        /// </summary>
        protected abstract void UpdateItemPosition();
        
        /// <summary>
        /// Updates the transform.
        /// </summary>
        /// <param name="movementPercent">Movement percent.</param>
        protected virtual void UpdateTransform(float movementPercent)
        {
            if (movementPercent >= 1)
            { transform.position = toPosition; }
            else
            {
                transform.position = Vector3.Lerp(fromPosition, toPosition, movementPercent);
            }
        }
		
        protected override void UpdateComponent(float delta)
        {
            if (IsMoving)
            {
                // Speed is per second; e.g. speed 100 over a 0.025 s update covers 2.5 units.
                float distanceToTravel = delta * statsComponent.speed;
                movementCovered += distanceToTravel;
                if (movementCovered <= moveDistance)
                {
                    // A zero-length step counts as complete, which avoids dividing by zero.
                    float movementPercent = moveDistance > 0 ? movementCovered / moveDistance : 1;
                    UpdateTransform(movementPercent);
                    UpdateItemPosition();
                }
                else
                {
                    // Overshoot snaps to the target and the surplus is dropped; e.g. 52 covered of
                    // 50 loses 2, and the next step starts from 0.
                    transform.position = toPosition;
                    UpdateItemPosition();
                    Vector3 nextPosition;
                    // Without a path the movement is a single step and GetNextPosition is not
                    // called.
                    if (Path != null && GetNextPosition(out nextPosition))
                    {
                        UpdateMovementPositions(nextPosition);
                        // The step event fires after the next segment is set up.
                        RaiseMoveStepCompleted();
                    }
                    else
                    {
                        OnMoveCompleted();
                    }
                }
            }
        }

        protected void OnMoveCompleted()
        {
            IsMoving = false;
            Path = null;
            // The last step raises MoveStepCompleted and then MoveCompleted, in that order.
            RaiseMoveStepCompleted();
            RaiseMoveCompleted();
        }
        
        /// <summary>
        /// Stops the movement.
        /// </summary>
        public void StopMove()
        {
            // The action is recorded before the state changes. Replaying through
            // PlayStopMoveAction records again if recording is on.
            RecordStopMoveAction();
            
            IsMoving = false;
            Path = null;
            // Stopping raises MoveStopped, never MoveCompleted.
            RaiseMoveStopped();
        }
        
        /// <summary>
        /// Records a stop move action.
        /// </summary>
        private void RecordStopMoveAction()
        { if (ItemBehaviour.IsRecording) { ItemBehaviour.RecordAction("StopMove"); } }

        /// <summary>
        /// Plays a stop move action.
        /// </summary>
        public void PlayStopMoveAction()
        { StopMove(); }
        
        /// <summary>
        /// Raises the move started event.
        /// </summary>
        protected void RaiseMoveStarted()
        { if (MoveStarted != null) { MoveStarted(this, EventArgs.Empty); } }

        /// <summary>
        /// Raises the move stopped.
        /// </summary>
        protected void RaiseMoveStopped()
        { if (MoveStopped != null) { MoveStopped(this, EventArgs.Empty); } }

        /// <summary>
        /// Raises the move step completed event.
        /// </summary>
        protected void RaiseMoveStepCompleted()
        { if (MoveStepCompleted != null) { MoveStepCompleted(this, EventArgs.Empty); } }

        /// <summary>
        /// Raises the move completed event.
        /// </summary>
        protected void RaiseMoveCompleted()
        { if (MoveCompleted != null) { MoveCompleted(this, EventArgs.Empty); } }
        #endregion
    }
}
