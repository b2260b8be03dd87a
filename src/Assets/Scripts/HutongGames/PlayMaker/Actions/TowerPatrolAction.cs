/*
 * Runs a tower's patrol state, which only listens for enemies entering detection range until the
 * state exits.
 */
using HutongGames.PlayMaker;
using DG.Gameplay;
using DG.VO;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("DungeonPark/Items/Units")]
	public class TowerPatrolAction : FsmStateAction
	{
		private BuildingBehaviour building;
		private TowerComponent towerComponent;
		public FsmEvent enemyDetectedEvent;
		
		public override void OnEnter ()
		{
			building = Owner.GetComponent<BuildingBehaviour> ();
			towerComponent = Owner.GetComponent<TowerComponent> ();

			towerComponent.EnnemyInDetectionRange += OnEnnemyDetected;
			Finish ();
		}

		public override void OnExit ()
		{
			towerComponent.EnnemyInDetectionRange -= OnEnnemyDetected;
		}
		
		private void OnEnnemyDetected (object sender, ItemEventArgs e)
		{
			// Repeated reports of the current target are ignored, so enemyDetectedEvent fires only
			// when the target changes.
			if (building.OffensiveComponent != null && building.OffensiveComponent.Target != e.Item) {
				building.OffensiveComponent.Target = e.Item;
				Fsm.Event (enemyDetectedEvent);
			}
		}
	}
}
