/*
 * Deactivates the owning unit as soon as the state is entered, then finishes; it keeps no
 * subscriptions and raises no events.
 */
namespace HutongGames.PlayMaker.Actions
{
    using DG.Gameplay;

    [ActionCategory("DungeonPark/Items/Units")]
    public class AttackDefenseBehaviourBattleFinished : FsmStateAction
    {
        private UnitBehaviour unit;

        public override void OnEnter()
        {
            unit = Owner.GetComponent<UnitBehaviour>();

            unit.Deactivate();

            Finish();
        }
    }
}
