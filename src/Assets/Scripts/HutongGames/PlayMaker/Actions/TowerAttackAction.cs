/*
 * Runs a tower's attack state. On entry it hooks target destruction on the building's
 * OffensiveComponent and leaving range on its TowerComponent, then attacks the current target if
 * it is in range, or clears it and raises enemyOutEvent. OnExit removes both hooks.
 */
using HutongGames.PlayMaker;
using DG.Gameplay;
using DG.VO;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("DungeonPark/Items/Units")]
	public class TowerAttackAction : FsmStateAction
	{
		private BuildingBehaviour building;
		private TowerComponent towerComponent;
		public FsmEvent targetDestroyedEvent;
		public FsmEvent enemyOutEvent;

		public override void OnEnter ()
		{
			building = Owner.GetComponent<BuildingBehaviour> ();
			towerComponent = Owner.GetComponent<TowerComponent> ();

			building.OffensiveComponent.TargetDestroyed += OnTargetDestroyed;
			towerComponent.EnnemyOutOfAttackRange += OnEnnemyOut;

			if (building.DetectionComponent.InAttackRange (building.OffensiveComponent.Target)) {
				building.OffensiveComponent.Attack ();
			} else {
				building.OffensiveComponent.Target = null;
				Fsm.Event(enemyOutEvent);
			}
			// Finish runs at once, but the subscribed handlers keep raising FSM events until
			// OnExit removes them.
			Finish ();
		}

		private void OnTargetDestroyed (object sender, System.EventArgs e)
		{
			Fsm.Event (targetDestroyedEvent);
		}

		private void OnEnnemyOut (object sender, ItemEventArgs e)
		{
			building.OffensiveComponent.CancelAttack(false);
			building.OffensiveComponent.Target = null;
			Fsm.Event (enemyOutEvent);
		}

		public override void OnExit ()
		{
			building.OffensiveComponent.TargetDestroyed -= OnTargetDestroyed;
			towerComponent.EnnemyOutOfAttackRange -= OnEnnemyOut;
		}
	}
}
