/*
 * Moves an attacking unit toward the target already stored in OffensiveComponent.Target, or
 * reports it reached at once when that target is in attack range. While active, the state listens
 * for move completion, target destruction, the enemy leaving detection range, arrival, and enemies
 * entering attack range. All and Units attackers also listen for being attacked. Each handler
 * stops the unit where needed, changes or clears Target and raises one FSM event, and OnExit
 * removes the same subscriptions.
 */
namespace HutongGames.PlayMaker.Actions
{
    using System;
    using DG.Core;
    using DG.Gameplay;
    using DG.Managers;
    using DG.Model;
    using DG.Utils;
    using Zenrorel.Core;
    using PridaTor.AI.PathFinding;
    using UnityEngine;

    [ActionCategory("DungeonPark/Items/Units")]
    public class AttackBehaviourFollowTargetAction : FsmStateAction
    {
        private UnitBehaviour unit;
        private MapModel mapModel;

        public FsmEvent moveCompletedEvent;
        public FsmEvent targetReachedEvent;
        public FsmEvent targetDestroyedEvent;
        public FsmEvent enemyOutEvent;
        public FsmEvent attackedEvent;
        public FsmEvent enemyInAttackRangeEvent;
        /// <summary>
        /// Raised by FollowTarget when the target's grid node is not walkable, in which case no
        /// move is started.
        /// </summary>
        public FsmEvent targetNotReachable;

        public override void OnEnter()
        {
            unit = Owner.GetComponent<UnitBehaviour>();
            mapModel = DataManager.Instance.Get<MapModel>();

            //Listen to unit events
            unit.MoveCompleted += OnMoveCompleted;
            unit.OffensiveComponent.TargetDestroyed += OnTargetDestroyed;
            unit.EnnemyOutOfDetectionRange += OnEnnemyOut;
            unit.TargetReached += OnTargetReached;
            unit.EnnemyInAttackRange += OnEnnemyInAttackRange;

            switch (unit.StatsComponent.offensiveTarget)
            {
                case OffensiveTarget.All:
                case OffensiveTarget.Units:
                    unit.DefensiveComponent.Attacked += DefensiveComponentAttacked;
                    break;
            }

            // Target must be set before entry, as it is read here. If it is already in range, the
            // event is raised during OnEnter, no move starts, and Finish still runs after.
            if (unit.DetectionComponent.InAttackRange(unit.OffensiveComponent.Target))
            {
                Fsm.Event(targetReachedEvent);
            }
            else
            {
                FollowTarget();
            }

            Finish();
        }

        public override void OnExit()
        {
            //Stop listening to unit events
            unit.MoveCompleted -= OnMoveCompleted;
            unit.OffensiveComponent.TargetDestroyed -= OnTargetDestroyed;
            unit.EnnemyOutOfDetectionRange -= OnEnnemyOut;
            unit.TargetReached -= OnTargetReached;
            unit.EnnemyInAttackRange -= OnEnnemyInAttackRange;

            switch (unit.StatsComponent.offensiveTarget)
            {
                case OffensiveTarget.All:
                case OffensiveTarget.Units:
                    unit.DefensiveComponent.Attacked -= DefensiveComponentAttacked;
                    break;
            }
        }

        /// <summary>
        /// Ground units path from their own node to the target's node, with the last FindCachedPath
        /// argument true only for a building target. Air units fly straight to the target's
        /// transform position as read at this call, which happens once per entry.
        /// </summary>
        private void FollowTarget()
        {
            switch (unit.StatsComponent.movementType)
            {
                case MovementType.Ground:
                    var startNode = mapModel.Map.GetNode(unit.MapPositionComponent.NodeCoords.X, unit.MapPositionComponent.NodeCoords.Y);
                    var endNode = mapModel.Map.GetNode(unit.OffensiveComponent.Target.MapPositionComponent.NodeCoords.X, unit.OffensiveComponent.Target.MapPositionComponent.NodeCoords.Y);

                    if (endNode.IsWalkable)
                    {
                        var path = PathFinderManager.Instance.FindCachedPath(startNode, endNode, unit.OffensiveComponent.Target is BuildingBehaviour ? true : false);

                        unit.GridMovementComponent.Move(path);
                    }
                    else
                    {
                        //Notify FSM that unit target is not reachable
                        Fsm.Event(targetNotReachable);
                    }
                    break;
                case MovementType.Air:
                    unit.LinearMovementComponent.Move(new Vector3[]
                    {
                        unit.OffensiveComponent.Target.gameObject.transform.position
                    });
                    break;
            }
        }

        private void OnMoveCompleted(object sender, EventArgs e)
        {
            //Notify FSM that move is completed
            Fsm.Event(moveCompletedEvent);
        }

        private void OnTargetDestroyed(object sender, EventArgs e)
        {
            //Stop unit
            unit.StopMove();

            //Remove attack reference
            unit.OffensiveComponent.Target = null;

            //Notify FSM that target is destroyed
            Fsm.Event(targetDestroyedEvent);
        }

        private void OnTargetReached(object sender, EventArgs e)
        {
            //Stop unit move
            unit.StopMove();

            //Notify FSM that target is reached
            Fsm.Event(targetReachedEvent);
        }

        /// <summary>
        /// On EnnemyOutOfDetectionRange the unit stops and drops its current target before
        /// enemyOutEvent is raised, whichever item the event names.
        /// </summary>
        private void OnEnnemyOut(object sender, ItemEventArgs e)
        {
            //Stop unit move
            unit.StopMove();

            //Remove attack reference
            unit.OffensiveComponent.Target = null;

            //Notify FSM that ennemy is out
            Fsm.Event(enemyOutEvent);
        }

        /// <summary>
        /// Switches to an attacker only if it is strictly closer than what remains of the current
        /// route, so ties keep the current target. For ground units the attacker's distance is the
        /// node count of a cached path to its block. It stays float.MaxValue when that block is not
        /// walkable, so such an attacker never wins.
        /// </summary>
        private void DefensiveComponentAttacked(object sender, ItemEventArgs e)
        {
            if (unit.OffensiveComponent != null && unit.OffensiveComponent.Target != e.Item)
            {
                var distanceToActualTarget = 0f;
                var distanceToAttacker = float.MaxValue;

                switch (unit.StatsComponent.movementType)
                {
                    case MovementType.Ground:
                        // The remaining distance is Path.Count scaled by (1 - Coverage): a 10-node
                        // path with Coverage 0.3 scores 7. With no current path it is
                        // float.MaxValue, so any walkable attacker is chosen.
                        distanceToActualTarget = unit.GridMovementComponent.Path != null ? unit.GridMovementComponent.Path.Count * (1 - unit.GridMovementComponent.Path.Coverage) : float.MaxValue;

                        var unitBlock = mapModel.GetBlock(unit.MapPositionComponent.NodeCoords.X, unit.MapPositionComponent.NodeCoords.Y);
                        var attackerBlock = mapModel.GetBlock(e.Item.MapPositionComponent.NodeCoords.X, e.Item.MapPositionComponent.NodeCoords.Y);
                        if (attackerBlock.IsWalkable)
                        {
                            var path = PathFinderManager.Instance.FindCachedPath(unitBlock, attackerBlock, e.Item is BuildingBehaviour ? true : false);
                            distanceToAttacker = path.Count;
                        }
                        break;
                    case MovementType.Air:
                        // Air units compare IsometricDistance, with the same 2f argument, from the
                        // unit to its target and from the unit to the attacker.
                        distanceToActualTarget = Utils.IsometricDistance(unit.gameObject.transform.position, unit.OffensiveComponent.Target.gameObject.transform.position, 2f);
                        distanceToAttacker = Utils.IsometricDistance(unit.gameObject.transform.position, e.Item.gameObject.transform.position, 2f);
                        break;
                }

                //If the new target is closer
                if (distanceToAttacker < distanceToActualTarget)
                {
                    //Stop unit move
                    unit.StopMove();

                    //Set the attacker as new target
                    unit.OffensiveComponent.Target = e.Item;

                    //Send attacked event
                    Fsm.Event(attackedEvent);
                }
            }
        }

        /// <summary>
        /// Retargets only for All and Units attackers, only to items that have an
        /// OffensiveComponent, and only while the current target is out of attack range. For a
        /// Buildings attacker the handler is subscribed but never acts.
        /// </summary>
        private void OnEnnemyInAttackRange(object sender, ItemEventArgs e)
        {
            if (unit.OffensiveComponent != null)
            {
                if (unit.StatsComponent.offensiveTarget == OffensiveTarget.All || unit.StatsComponent.offensiveTarget == OffensiveTarget.Units)
                {
                    if (e.Item.OffensiveComponent != null)
                    {
                        if (!unit.DetectionComponent.InAttackRange(unit.OffensiveComponent.Target))
                        {
                            //Stop unit move
                            unit.StopMove();

                            //Set the ennemy in attack range as new target
                            unit.OffensiveComponent.Target = e.Item;

                            //Send enemy in attack range event
                            Fsm.Event(enemyInAttackRangeEvent);
                        }
                    }
                }
            }
        }
    }
}
