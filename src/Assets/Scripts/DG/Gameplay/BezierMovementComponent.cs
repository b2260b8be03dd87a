/*
 * Moves an object along a quadratic Bezier arc between fromPosition and toPosition instead of
 * along a path. Move sets the endpoints and the control point, and UpdateTransform places the
 * object on the curve for a movement percent, leaving z unchanged.
 */
#region

using DG.Core;
using UnityEngine;

#endregion

namespace DG.Gameplay
{
    [RequireComponent(typeof (MapPositionComponent))]
    [RequireComponent(typeof(StatsComponent))]
    public class BezierMovementComponent : MovementComponent<Vector3>
    {
        /// <summary>
        /// Per-axis lift for the control point; only positive components apply, and any other axis
        /// stays a straight line.
        /// </summary>
        public Vector3 controlPointOffset;
        private Vector3 controlPoint;

        protected override void UpdateTransform(float movementPercent)
        {
            // At 1 or more the object snaps exactly onto toPosition, so rounding in the curve
            // formula never leaves it short.
            if (movementPercent >= 1f)
            {
                transform.position = this.toPosition;
            }
            else
            {
                // At t = 0.5 the weights are 0.25, 0.5 and 0.25, so from x 0, control x 2 and to x
                // 4 gives 2.
                float tx =
                    ((1.0f - movementPercent)*(1.0f - movementPercent)*fromPosition.x
                     + 2.0f*movementPercent*(1.0f - movementPercent)*controlPoint.x
                     + movementPercent*movementPercent*toPosition.x);

                float ty =
                    ((1.0f - movementPercent)*(1.0f - movementPercent)*fromPosition.y
                     + 2.0f*movementPercent*(1.0f - movementPercent)*controlPoint.y
                     + movementPercent*movementPercent*toPosition.y);

                transform.position = new Vector3(tx, ty, transform.position.z);
            }
        }

        public void Move(Vector3 targetPosition)
        {
            this.Path = null;
            UpdateMovementPositions(targetPosition);

            this.IsMoving = true;
            RaiseMoveStarted();

            // This must run after UpdateMovementPositions, because it reads the endpoints that
            // call has just set.
            this.controlPoint = Vector3.Lerp(this.fromPosition, this.toPosition, 0.5f);

            if (this.controlPointOffset.x > 0)
            {
                // The lift starts from the higher of start and midpoint: from y 5 to y 1 with
                // offset 2 gives max(5, 3) + 2 = 7.
                this.controlPoint.x = Mathf.Max(this.fromPosition.x, this.controlPoint.x) + this.controlPointOffset.x;
            }
            if (this.controlPointOffset.y > 0)
            {
                this.controlPoint.y = Mathf.Max(this.fromPosition.y, this.controlPoint.y) + this.controlPointOffset.y;
            }
            if (this.controlPointOffset.z > 0)
            {
                this.controlPoint.z = Mathf.Max(this.fromPosition.z, this.controlPoint.z) + this.controlPointOffset.z;
            }
        }

        #region overrides

        protected override bool GetNextPosition(out Vector3 position)
        {
            position = Vector3.zero;
            return false;
        }

        protected override void UpdateItemPosition()
        {
        }

        #endregion
    }
}
