/*
 * On entry, writes BattleModel.GetSpreadTime for the unit's current target into the spreadTime FSM
 * variable. While the state is active, All and Units attackers hit while targeting a building
 * switch to the attacker and raise attackedEvent. OnExit removes that subscription.
 */
namespace HutongGames.PlayMaker.Actions
{
    using DG.Core;
    using DG.Gameplay;
    using DG.Managers;
    using DG.Model;
    using DG.Utils;
    using Zenrorel.Core;
    using PridaTor.AI.PathFinding;
    using UnityEngine;

    [ActionCategory("DungeonPark/Items/Units")]
    public class AttackBehaviourWaitTimeSpreaderAction : FsmStateAction
    {
        private UnitBehaviour unit;

        public FsmEvent attackedEvent;
        public FsmFloat spreadTime;

        public override void OnEnter()
        {
            unit = Owner.GetComponent<UnitBehaviour>();

            switch (unit.StatsComponent.offensiveTarget)
            {
                case OffensiveTarget.All:
                case OffensiveTarget.Units:
                    unit.DefensiveComponent.Attacked += DefensiveComponentAttacked;
                    break;
            }

            spreadTime.Value = DataManager.Instance.Get<BattleModel>().GetSpreadTime(unit.OffensiveComponent.Target);

            Finish();
        }

        public override void OnExit()
        {
            switch (unit.StatsComponent.offensiveTarget)
            {
                case OffensiveTarget.All:
                case OffensiveTarget.Units:
                    unit.DefensiveComponent.Attacked -= DefensiveComponentAttacked;
                    break;
            }
        }

        private void DefensiveComponentAttacked(object sender, ItemEventArgs e)
        {
            // Only a building target is given up. An attack is ignored when the unit already
            // targets a unit or the attacker itself, and movement is not stopped here.
            if (unit.OffensiveComponent != null && unit.OffensiveComponent.Target is BuildingBehaviour && unit.OffensiveComponent.Target != e.Item)
            {
                unit.OffensiveComponent.Target = e.Item;

                //Send attacked event
                Fsm.Event(attackedEvent);
            }
        }
    }
}
