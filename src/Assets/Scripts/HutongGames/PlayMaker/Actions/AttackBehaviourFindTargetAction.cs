/*
 * Chooses the first target for an attacking unit when its FSM state is entered, and starts it
 * moving there. Units allowed to hit buildings head for the closest building, trying their
 * preferred building category before any category. Units limited to units look for the closest
 * enemy unit and fall back to a building. OnEnter subscribes to the unit's movement, arrival and
 * target-destroyed events, plus in-range and attacked events for All and Units attackers, and
 * OnExit removes the same set. Each handler stops or redirects the unit, updates
 * OffensiveComponent.Target and raises one FSM event.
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
    public class AttackBehaviourFindTargetAction : FsmStateAction
    {
        private BattleModel battleModel;
        private MapModel mapModel;
        private UnitBehaviour unit;
        /// <summary>
        /// True once a ground unit has made its single extra spread move after its first completed
        /// path. OnEnter resets it, so each entry into the state allows one spread move.
        /// </summary>
        private bool isSpread;

        public FsmEvent moveCompletedEvent;
        public FsmEvent targetReachedEvent;
        public FsmEvent targetDestroyedEvent;
        public FsmEvent attackedEvent;
        public FsmEvent enemyInAttackRangeEvent;

        public override void OnEnter()
        {
            battleModel = DataManager.Instance.Get<BattleModel>();
            mapModel = DataManager.Instance.Get<MapModel>();
            unit = Owner.GetComponent<UnitBehaviour>();
            isSpread = false;

            //Listen to unit events
            unit.MoveCompleted += OnMoveCompleted;
            unit.TargetReached += OnTargetReached;
            unit.OffensiveComponent.TargetDestroyed += OnTargetDestroyed;

            // Only All and Units attackers react to enemies in range and to being attacked. OnExit
            // repeats this switch to unsubscribe, so the two must change together.
            switch (unit.StatsComponent.offensiveTarget)
            {
                case OffensiveTarget.All:
                case OffensiveTarget.Units:
                    unit.EnnemyInAttackRange += OnEnnemyInAttackRange;
                    unit.DefensiveComponent.Attacked += DefensiveComponentAttacked;
                    break;
            }

            //If the unit can attack buildings
            switch (unit.StatsComponent.offensiveTarget)
            {
                case OffensiveTarget.All:
                case OffensiveTarget.Buildings:
                    FindClosestBuilding();
                    break;
                // A units-only attacker tries the closest enemy unit first and falls back to the
                // closest building when none is found. Any other offensiveTarget value starts no
                // move and sets no target.
                case OffensiveTarget.Units:
                    if (FindClosestUnit() == false)
                    {
                        FindClosestBuilding();
                    }
                    break;
            }

            // Finish runs at once, but the subscriptions stay live, so the handlers below keep
            // reacting until the state exits.
            Finish();
        }

        /// <summary>
        /// Asks BattleModel for the closest building of the preferred category and, if that fails
        /// and a category was set, asks again with None. On success it targets the building on the
        /// returned block and starts a move. It returns the final search result; on false, Target
        /// and movement are left untouched.
        /// </summary>
        private bool FindClosestBuilding()
        {
            //Get the closest building
            Path<INode> path;
            Block block;
            Vector3 position;
            var findBuilding = battleModel.FindClosestBuilding(unit, unit.StatsComponent.targetBuildingCategory, out path, out position, out block);

            //If  no building of this category was found, try to find an other building
            if (findBuilding == false && unit.StatsComponent.targetBuildingCategory != BuildingCategory.None)
            {
                //Try to find an other building
                findBuilding = battleModel.FindClosestBuilding(unit, BuildingCategory.None, out path, out position, out block);
            }

            if (findBuilding == true)
            {
                //Engage that building
                unit.OffensiveComponent.Target = block.Building;

                //Start movement
                switch (unit.StatsComponent.movementType)
                {
                    case MovementType.Ground:
                        unit.GridMovementComponent.Move(path);
                        break;
                    case MovementType.Air:
                        // Air units aim at a point on an ellipse with radii 2 and 1 around the
                        // building, scaled by blockHeight on both axes. For example, an offset of
                        // (2, 0) with blockHeight 0.5 shifts x by 1.
                        var randomOffset = unit.Random.NextPointOnEllipsePerimeter(2, 1);
                        position.x += randomOffset.x * mapModel.Map.blockHeight;
                        position.y += randomOffset.y * mapModel.Map.blockHeight;

                        unit.LinearMovementComponent.Move(new Vector3[]
                        {
                            position
                        });
                        break;
                }
            }

            return findBuilding;
        }

        /// <summary>
        /// Same flow as FindClosestBuilding for enemy units, but with no fallback search and no
        /// random offset: air units fly straight to the returned position.
        /// </summary>
        private bool FindClosestUnit()
        {
            //Get the closest unit
            Path<INode> path;
            UnitBehaviour unitEnnemy;
            Vector3 position;
            var findUnit = battleModel.FindClosestUnit(unit, out path, out position, out unitEnnemy);

            if (findUnit == true)
            {
                //Engage that unit
                unit.OffensiveComponent.Target = unitEnnemy;

                //Start movement
                switch (unit.StatsComponent.movementType)
                {
                    case MovementType.Ground:
                        unit.GridMovementComponent.Move(path);
                        break;
                    case MovementType.Air:
                        unit.LinearMovementComponent.Move(new Vector3[]
                        {
                            position
                        });
                        break;
                }
            }

            return findUnit;
        }

        public override void OnExit()
        {
            //Stop listening to unit events
            unit.MoveCompleted -= OnMoveCompleted;
            unit.TargetReached -= OnTargetReached;
            unit.OffensiveComponent.TargetDestroyed -= OnTargetDestroyed;

            switch (unit.StatsComponent.offensiveTarget)
            {
                case OffensiveTarget.All:
                case OffensiveTarget.Units:
                    unit.EnnemyInAttackRange -= OnEnnemyInAttackRange;
                    unit.DefensiveComponent.Attacked -= DefensiveComponentAttacked;
                    break;
            }
        }

        /// <summary>
        /// The first completed move of a ground unit is not reported. It sets isSpread and moves
        /// from the current block to the block from GetNextSpreadBlock, ending at
        /// GetNextSpreadOffset. The completion after that, or any completion of an air unit, raises
        /// moveCompletedEvent.
        /// </summary>
        private void OnMoveCompleted(object sender, EventArgs e)
        {
            if (unit.StatsComponent.movementType == MovementType.Ground && isSpread == false)
            {
                isSpread = true;

                var startNode = mapModel.GetBlock(unit.MapPositionComponent.NodeCoords.X, unit.MapPositionComponent.NodeCoords.Y);
                var endNode = startNode.GetNextSpreadBlock() as Block;

                var path = PathFinderManager.Instance.FindCachedPath(startNode, endNode, false);
                var offset = endNode.GetNextSpreadOffset();

                // The guard keeps AddOffset from being called with index -1 on an empty path; an
                // empty path is still passed to Move.
                if (path.Count > 0)
                {
                    path.AddOffset(path.Count - 1, offset);
                }

                unit.GridMovementComponent.Move(path);
            }
            else
            {
                //Send move completed event
                Fsm.Event(moveCompletedEvent);
            }
        }

        /// <summary>
        /// Only air units and ground units with attackRange above 1 stop and report arrival here.
        /// For melee ground units the event is ignored and their movement is not stopped.
        /// </summary>
        private void OnTargetReached(object sender, EventArgs e)
        {
            if (unit.StatsComponent.movementType == MovementType.Air || (unit.StatsComponent.movementType == MovementType.Ground && unit.StatsComponent.attackRange > 1))
            {
                //Stop unit move
                unit.StopMove();

                //Send target reached event
                Fsm.Event(targetReachedEvent);
            }
        }

        /// <summary>
        /// Target is cleared before the event is raised, so the event goes out with Target already
        /// null.
        /// </summary>
        private void OnTargetDestroyed(object sender, EventArgs e)
        {
            //Stop unit move
            unit.StopMove();

            //Remove attack reference
            unit.OffensiveComponent.Target = null;

            //Send target destroyed event
            Fsm.Event(targetDestroyedEvent);
        }

        /// <summary>
        /// Any attacker other than the current target takes over at once, with no distance
        /// comparison.
        /// </summary>
        private void DefensiveComponentAttacked(object sender, ItemEventArgs e)
        {
            if (unit.OffensiveComponent != null && unit.OffensiveComponent.Target != e.Item)
            {
                //Stop unit move
                unit.StopMove();

                //Set the attacker as new target
                unit.OffensiveComponent.Target = e.Item;

                //Send attacked event
                Fsm.Event(attackedEvent);
            }
        }

        private void OnEnnemyInAttackRange(object sender, ItemEventArgs e)
        {
            if (unit.OffensiveComponent != null)
            {
                // && binds tighter than ||, so the check against the current Target applies only
                // to the building branch: an enemy unit in range is taken and reported even when
                // it is already the target. The building branch can pass only for All, as this
                // handler is subscribed only for All and Units.
                if ((unit.StatsComponent.offensiveTarget == OffensiveTarget.All || unit.StatsComponent.offensiveTarget == OffensiveTarget.Units) && e.Item is UnitBehaviour
                    || (unit.StatsComponent.offensiveTarget == OffensiveTarget.All || unit.StatsComponent.offensiveTarget == OffensiveTarget.Buildings) && (e.Item is BuildingBehaviour) && unit.OffensiveComponent.Target != e.Item)
                {
                    //Stop unit move
                    unit.StopMove();

                    //Set the ennemy in our detection range as new target
                    unit.OffensiveComponent.Target = e.Item;

                    //Send enemy in attack range event
                    Fsm.Event(enemyInAttackRangeEvent);
                }
            }
        }
    }
}
