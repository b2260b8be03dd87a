/*
 * Runs a tower's alert state. On entry it turns the tower toward its current target, then waits
 * for the TowerComponent to report an enemy in attack range; that enemy becomes the new target
 * before enemyInAttackRangeEvent is raised.
 */
using HutongGames.PlayMaker;
using DG.Gameplay;
using DG.Utils;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("DungeonPark/Items/Units")]
	public class TowerInAlertAction : FsmStateAction
	{
		private BuildingBehaviour building;
		private TowerComponent towerComponent;
		public FsmEvent enemyInAttackRangeEvent;

		public override void OnEnter ()
		{
			building = Owner.GetComponent<BuildingBehaviour> ();
			towerComponent = Owner.GetComponent<TowerComponent> ();

			towerComponent.EnnemyInAttackRange += OnEnnemyInAttackRange;
			// OffensiveComponent.Target must be set on entry, since its position decides which way
			// the tower faces.
			towerComponent.UpdateDirection(Directions.GetDirectionsFromPosition (building.transform.position, building.OffensiveComponent.Target.transform.position));
			Finish ();
		}

		public override void OnExit ()
		{
			towerComponent.EnnemyInAttackRange -= OnEnnemyInAttackRange;
		}

		private void OnEnnemyInAttackRange (object sender, ItemEventArgs e)
		{
			if (building.OffensiveComponent != null) {
				building.OffensiveComponent.Target = e.Item;
				Fsm.Event (enemyInAttackRangeEvent);
			}
		}
	}
}
