/*
 * Keeps eight lookup tables from integer id to prefab GameObject, one for each kind of map object,
 * filled and read through the public properties.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.DataStructures;
using DG.VO;

namespace DG.Model
{
	public class PrefabModel : BaseModel
	{
        public PrefabModel()
        {
            
        }

        /// <summary>
        /// The setters are public, so a whole table can also be replaced from outside the model.
        /// </summary>
        public Dictionary<int, GameObject> BuildingPrefabs { get; set; }
        public Dictionary<int, GameObject> UnitPrefabs { get; set; }
        public Dictionary<int, GameObject> ProjectilePrefabs { get; set; }
        public Dictionary<int, GameObject> PathPrefabs { get; set; }
        public Dictionary<int, GameObject> PitPrefabs { get; set; }
        public Dictionary<int, GameObject> RubblePrefabs { get; set; }
        public Dictionary<int, GameObject> BarbarianCampPrefabs { get; set; }
        public Dictionary<int, GameObject> VideoBuildingPrefabs { get; set; }

        public override void InitModel()
        {
            BuildingPrefabs = new Dictionary<int, GameObject>();
            UnitPrefabs = new Dictionary<int, GameObject>();
            ProjectilePrefabs = new Dictionary<int, GameObject>();
            PathPrefabs = new Dictionary<int, GameObject>();
            PitPrefabs = new Dictionary<int, GameObject>();
            RubblePrefabs = new Dictionary<int, GameObject>();
            BarbarianCampPrefabs = new Dictionary<int, GameObject>();     
            VideoBuildingPrefabs = new Dictionary<int, GameObject>();
        }

        public override void ResetModel()
        {
            // Builds fresh empty dictionaries rather than clearing the old ones. Any reference
            // taken to an old dictionary keeps its contents, while the properties point to the new
            // ones.
            InitModel();
        }
	}
}
