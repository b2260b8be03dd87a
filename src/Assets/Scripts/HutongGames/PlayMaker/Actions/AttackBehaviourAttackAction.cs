/*
 * Runs a unit's attack state in a PlayMaker FSM: on entry it hooks combat events and attacks the
 * current target if it is in range, otherwise it clears the target and raises enemyOutEvent. Each
 * handler turns one combat change into one FSM event, and OnExit removes the same hooks.
 */
using DG.Gameplay;
using DG.VO;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("DungeonPark/Items/Units")]
	public class AttackBehaviourAttackAction : FsmStateAction
	{
		private UnitBehaviour unit;

		public FsmEvent targetDestroyedEvent;
		public FsmEvent enemyOutEvent;
		public FsmEvent attackedEvent;

		public override void OnEnter ()
		{
			unit = Owner.GetComponent<UnitBehaviour> ();
			unit.OffensiveComponent.TargetDestroyed += OnTargetDestroyed;
			unit.EnnemyOutOfAttackRange += OnEnnemyOut;
			switch(unit.StatsComponent.offensiveTarget){
				case OffensiveTarget.All:
				case OffensiveTarget.Units:
					unit.DefensiveComponent.Attacked += DefensiveComponentAttacked;
				break;
			}
			if (unit.DetectionComponent.InAttackRange(unit.OffensiveComponent.Target)) {
				unit.OffensiveComponent.Attack ();
			} else {
				unit.OffensiveComponent.Target = null;
				Fsm.Event(enemyOutEvent);
			}
			Finish ();
		}

		public override void OnExit ()
		{
			unit.OffensiveComponent.TargetDestroyed -= OnTargetDestroyed;
			unit.EnnemyOutOfAttackRange -= OnEnnemyOut;
			// This mirrors the switch in OnEnter, so only the Attacked handler that was added is
			// removed, as long as offensiveTarget does not change in between.
			switch(unit.StatsComponent.offensiveTarget){
				case OffensiveTarget.All:
				case OffensiveTarget.Units:
					unit.DefensiveComponent.Attacked -= DefensiveComponentAttacked;
					break;
			}
		}

		private void OnTargetDestroyed (object sender, System.EventArgs e)
		{
			Fsm.Event (targetDestroyedEvent);
		}

		private void OnEnnemyOut (object sender, ItemEventArgs e)
		{
			unit.OffensiveComponent.CancelAttack(false);
			unit.OffensiveComponent.Target = null;
			Fsm.Event (enemyOutEvent);
		}

		private void DefensiveComponentAttacked (object sender, ItemEventArgs e)
		{
			// The unit retargets to its attacker only when the current target has no
			// OffensiveComponent, so it turns away from a target that cannot strike back and
			// toward the one hitting it.
			if(unit.OffensiveComponent != null && unit.OffensiveComponent.Target != e.Item && unit.OffensiveComponent.Target.OffensiveComponent == null)
			{	
				unit.OffensiveComponent.CancelAttack(false);
				unit.OffensiveComponent.Target = e.Item;
				Fsm.Event(attackedEvent);
			}
		}
	}
}
