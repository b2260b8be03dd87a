/*
 * Places a barbarian camp item on the map node it is given and passes the block's reward and level
 * to its BarbarianCampComponent. It always draws at sorting order 0.
 */
using UnityEngine;
using DG.Model;
using DG.Core;
using DG.DataStructures;
using PridaTor.AI.PathFinding;
using DG.Gameplay.Items.Pits;

namespace DG.Gameplay{
	public class BarbarianCampBehaviour : ItemBehaviour {
		
        public override int SortingOrder {
			get {
				return 0;
			}
		}
		
		private MapModel mapModel;
		protected override void Awake () {
			base.Awake();
			mapModel = DataManager.Instance.Get<MapModel>(); 
		}

	    private BarbarianCampComponent barbarianCampComponent;

        /// <summary>
        /// Must run after Awake so that MapPositionComponent and the camp component are available
        /// on this object.
        /// </summary>
        public void Init(string ownerId, INode node, MapBlockBarbarian barbarianBlock) {
			MapPositionComponent.NodeCoords = node.Coords;

			barbarianCampComponent = gameObject.GetComponent<BarbarianCampComponent>();
			barbarianCampComponent.Init(barbarianBlock.Reward, barbarianBlock.Level);
		}
	}
}
