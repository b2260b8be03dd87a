/*
 * Sends a defending unit on one patrol move from its current block to a random walkable block
 * given by its spawn block, and raises moveCompletedEvent when that move ends. While patrolling it
 * reacts to enemies it detects, enemies detected by the building on its spawn block, and being
 * attacked. Each reaction stops the unit, makes the item its Target and raises its own FSM event.
 * Finish runs immediately, and OnExit removes the same subscriptions.
 */
namespace HutongGames.PlayMaker.Actions
{
    using System;
    using DG.Core;
    using DG.Gameplay;
    using DG.Managers;
    using DG.Model;
    using Zenrorel.Core;
    using PridaTor.AI.PathFinding;
    using UnityEngine;

    [ActionCategory("DungeonPark/Items/Units")]
    public class DefenseBehaviourPatrolAction : FsmStateAction
    {
        private UnitBehaviour unit;
        private MapModel mapModel;
        /// <summary>
        /// Cached on entry so OnExit unsubscribes from the same building it subscribed to. It is
        /// null when the spawn block has no building, and building detection is then not used.
        /// </summary>
        private BuildingBehaviour spawnBuilding;

        public FsmEvent moveCompletedEvent;
        public FsmEvent enemyDetectedByBuildingEvent;
        public FsmEvent enemyDetectedEvent;
        public FsmEvent attackedEvent;

        public override void OnEnter()
        {
            unit = Owner.GetComponent<UnitBehaviour>();
            mapModel = DataManager.Instance.Get<MapModel>();
            spawnBuilding = unit.DefensiveComponent.SpawnBlock.Building;

            //Listen to unit events
            unit.MoveCompleted += OnMoveCompleted;
            if (spawnBuilding != null)
            {
                spawnBuilding.EnnemyDetected += OnEnnemyDetectedByBuilding;
            }            
            unit.EnnemyInDetectionRange += OnEnnemyDetected;
            unit.DefensiveComponent.Attacked += DefensiveComponentAttacked;

            //Initialize move variables
            var startNode = mapModel.GetBlock(unit.MapPositionComponent.NodeCoords.X, unit.MapPositionComponent.NodeCoords.Y);
            var endNode = unit.DefensiveComponent.SpawnBlock.GetRandomWalkableBlock();

            switch (unit.StatsComponent.movementType)
            {
                case MovementType.Ground:
                    // Passes false, as the end is a walkable block rather than a building target.
                    var path = PathFinderManager.Instance.FindCachedPath(startNode, endNode, false);

                    //Start initial move
                    unit.GridMovementComponent.Move(path);
                    break;
                case MovementType.Air:
                    unit.LinearMovementComponent.Move(new Vector3[]
                    {
                        mapModel.GetBlockPosition(endNode.Coords.X, endNode.Coords.Y, 1)
                    });
                    break;
            }

            Finish();
        }

        public override void OnExit()
        {
            //Stop listening to unit events
            unit.MoveCompleted -= OnMoveCompleted;
            if (spawnBuilding != null)
            {
                spawnBuilding.EnnemyDetected -= OnEnnemyDetectedByBuilding;
            }            
            unit.EnnemyInDetectionRange -= OnEnnemyDetected;
            unit.DefensiveComponent.Attacked -= DefensiveComponentAttacked;
        }

        private void OnMoveCompleted(object sender, EventArgs e)
        {
            //Notify FSM that move is completed
            Fsm.Event(moveCompletedEvent);
        }

        private void OnEnnemyDetectedByBuilding(object sender, ItemEventArgs e)
        {
            // Each reaction is skipped for a unit without an OffensiveComponent; otherwise the
            // unit stops and takes the detected item as its Target.
            if (unit.OffensiveComponent != null)
            {
                //Stop unit move
                unit.StopMove();

                //Set the detected ennemy as new target
                unit.OffensiveComponent.Target = e.Item;

                //Notify FSM that target is detected
                Fsm.Event(enemyDetectedByBuildingEvent);
            }
        }

        private void OnEnnemyDetected(object sender, ItemEventArgs e)
        {
            if (unit.OffensiveComponent != null)
            {
                //Stop unit move
                unit.StopMove();

                //Set the detected ennemy as new target
                unit.OffensiveComponent.Target = e.Item;

                //Notify FSM that target is detected
                Fsm.Event(enemyDetectedEvent);
            }
        }

        /// <summary>
        /// Unlike the follow actions, the attacker is taken without comparing distances, even when
        /// it is already the Target.
        /// </summary>
        private void DefensiveComponentAttacked(object sender, ItemEventArgs e)
        {
            if (unit.OffensiveComponent != null)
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
}
