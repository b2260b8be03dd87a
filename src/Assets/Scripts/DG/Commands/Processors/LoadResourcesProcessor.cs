/*
 * Fills the PrefabModel with prefabs for the item definitions held in GameModel. For paths,
 * buildings, units and projectiles it walks the definition dictionary and adds one loaded prefab
 * per id. It then adds four fixed prefabs under key 1 and finally raises Success with a null
 * result. All loading happens inside Process, so an exception part way through stops it before
 * Success is raised.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Model;
using DG.Core;
using DG.VO;
using DG.Data;

namespace DG.Commands.Processors
{
	public class LoadResourcesProcessor : BaseProcessor
	{
		//*******************************************************************************
		// Constructor
		//*******************************************************************************
		public LoadResourcesProcessor()
		{

		}
		
		//*******************************************************************************
		// Public - Methods
		//*******************************************************************************
		public override void Process()
		{
			//Load Path Prefab
			IDictionary<int, IItemVO> paths = DataManager.Instance.Get<GameModel>().Get<PathVO>();
			// Every path id is mapped to a load of the resource named Path; the fields of the path
			// definition are not read.
			foreach(KeyValuePair<int, IItemVO> itemPair in paths)
			{
				DataManager.Instance.Get<PrefabModel>().PathPrefabs.Add(itemPair.Key, DungeonGameResources.Load<GameObject>(DungeonGameResources.ResourceType.Paths, "Path"));
			}
			
			IDictionary<int, IItemVO> buildings = DataManager.Instance.Get<GameModel>().Get<BuildingVO>();
			foreach(KeyValuePair<int, IItemVO> itemPair in buildings)
			{
				// The cast throws InvalidCastException if a value under BuildingVO is some other
				// IItemVO type. The same holds for the unit and projectile casts below.
				BuildingVO building = (BuildingVO) itemPair.Value;
				DataManager.Instance.Get<PrefabModel>().BuildingPrefabs.Add(itemPair.Key, DungeonGameResources.Load<GameObject>(DungeonGameResources.ResourceType.Buildings, building.Prefab));
			}
			
			IDictionary<int, IItemVO> units = DataManager.Instance.Get<GameModel>().Get<UnitVO>();
			foreach(KeyValuePair<int, IItemVO> itemPair in units)
			{
				UnitVO unit = (UnitVO) itemPair.Value;
				// Units take their resource name from PrefabName, while buildings and projectiles
				// use Prefab.
				DataManager.Instance.Get<PrefabModel>().UnitPrefabs.Add(itemPair.Key, DungeonGameResources.Load<GameObject>(DungeonGameResources.ResourceType.Units, unit.PrefabName));
			}
			
			IDictionary<int, IItemVO> projectiles = DataManager.Instance.Get<GameModel>().Get<ProjectileVO>();
			foreach(KeyValuePair<int, IItemVO> itemPair in projectiles)
			{
				ProjectileVO projectile = (ProjectileVO) itemPair.Value;
				DataManager.Instance.Get<PrefabModel>().ProjectilePrefabs.Add(itemPair.Key, DungeonGameResources.Load<GameObject>(DungeonGameResources.ResourceType.Projectiles, projectile.Prefab));
			}

			// These four kinds have no definition dictionary here, so each gets a single prefab
			// stored under key 1.
			DataManager.Instance.Get<PrefabModel>().PitPrefabs.Add(1, DungeonGameResources.Load<GameObject>(DungeonGameResources.ResourceType.Buildings, "ResourcePit"));
			DataManager.Instance.Get<PrefabModel>().RubblePrefabs.Add(1, DungeonGameResources.Load<GameObject>(DungeonGameResources.ResourceType.Buildings, "Rubble"));
			DataManager.Instance.Get<PrefabModel>().BarbarianCampPrefabs.Add(1, DungeonGameResources.Load<GameObject>(DungeonGameResources.ResourceType.Buildings, "BarbarianCamp"));
			DataManager.Instance.Get<PrefabModel>().VideoBuildingPrefabs.Add(1, DungeonGameResources.Load<GameObject>(DungeonGameResources.ResourceType.Buildings, "VideoBuilding"));
			
			this.OnSucess(null);
		}
	}
}
