/*
 * Sends an attacking unit out of the battle. On entry it cancels any attack, stops, doubles its
 * speed and moves toward the closest exit BattleModel finds, by grid path on the ground or in a
 * straight line in the air. When the move completes, BattleModel retreats the unit by its id. No
 * FSM events are raised, and if no exit is found no move is started.
 */
namespace HutongGames.PlayMaker.Actions
{
    using System;
    using DG.Core;
    using DG.Gameplay;
    using DG.Model;
    using Zenrorel.Core;
    using PridaTor.AI.PathFinding;
    using UnityEngine;

    [ActionCategory("DungeonPark/Items/Units")]
    public class AttackBehaviourRetreatAction : FsmStateAction
    {
        private BattleModel battleModel;
        private MapModel mapModel;
        private UnitBehaviour unit;

        public override void OnEnter()
        {
            battleModel = DataManager.Instance.Get<BattleModel>();
            mapModel = DataManager.Instance.Get<MapModel>();
            unit = Owner.GetComponent<UnitBehaviour>();

            unit.OffensiveComponent.CancelAttack(false);
            unit.StopMove();

            //Listen to unit move completed event
            unit.MoveCompleted += OnMoveCompleted;

            //Retreat is faster than walking
            unit.StatsComponent.speed *= 2;

            //Move to the closest exit
            Path<INode> path;
            Vector3 destination;
            if (battleModel.FindClosestExit(unit, out path, out destination))
            {
                switch (unit.StatsComponent.movementType)
                {
                    case MovementType.Ground:
                        unit.GridMovementComponent.Move(path);
                        break;
                    case MovementType.Air:
                        unit.LinearMovementComponent.Move(new Vector3[]
                        {
                            destination
                        });
                        break;
                }
            }


            Finish();
        }

        public override void OnExit()
        {
            //Stop listening to unit move completed event
            unit.MoveCompleted -= OnMoveCompleted;
        }

        private void OnMoveCompleted(object sender, EventArgs e)
        {
            //Retreat attacker
            battleModel.RetreatAttackerUnit(unit.UnitData.id);
        }
    }
}
