/*
 * Turns a tower to a random direction on entry and raises directionUpdatedEvent at once. Until
 * exit, it also listens for enemies in detection range.
 */
using HutongGames.PlayMaker;
using DG.Gameplay;
using DG.Utils;
using DG.VO;
using DG.Model;
using DG.Core;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("DungeonPark/Items/Units")]
	public class TowerUpdateDirectionAction : FsmStateAction
	{
		private BuildingBehaviour building;
		private TowerComponent towerComponent;
		public FsmEvent directionUpdatedEvent;
		public FsmEvent enemyDetectedEvent;

		public override void OnEnter ()
		{
			building = Owner.GetComponent<BuildingBehaviour> ();
			towerComponent = Owner.GetComponent<TowerComponent> ();

			towerComponent.UpdateDirection (Directions.GetRandomDirection ());
			towerComponent.EnnemyInDetectionRange += OnEnnemyDetected;
            
			Fsm.Event (directionUpdatedEvent);
			Finish ();
		}

		public override void OnExit ()
		{
			towerComponent.EnnemyInDetectionRange -= OnEnnemyDetected;
		}

		private void OnEnnemyDetected (object sender, ItemEventArgs e)
		{
			// As in the patrol action, only a different enemy sets Target and raises
			// enemyDetectedEvent; a repeat report of the current target does nothing.
			if (building.OffensiveComponent != null && building.OffensiveComponent.Target != e.Item) {
				building.OffensiveComponent.Target = e.Item;
				Fsm.Event (enemyDetectedEvent);
			}
		}
	}
}
