using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Commands;
using DG.Commands.Net;
using DG.Core;
using DG.Data;
using UnityEngine;
using PridaTor.AI.PathFinding;
using PridaTor.Utils;
using PridaTor.Utils.Pooling;
using DG.DataStructures;
using DG.Gameplay;
using Direction = DG.Utils.Directions.Direction;
using DG.Managers;
using DG.Utils;
using Holoville.HOTween;


namespace DG.Model
{
	/// <summary>
	/// State of one battle: every item by unique id, attacker and defender result counts, action
	/// recording for PVP and PVE, and scheduled playback for Replay. The battle ends through OnWin
	/// or OnLoose.
	/// </summary>
	public class BattleModel : BaseModel
	{
		#region Fields

		#region Battle Calc Related Fields
		/// <summary>
		/// The amount of blocks the defender structure modify when spawn.
		/// </summary>
		private static int EnterSpawnPointInfluence = 2;

		/// <summary>
		/// The amount of time between any 2 attacker units spawn.
		/// </summary>
		private static float defaultSpreadTime = 0.25f;

		/// <summary>
		/// Starts offering the Uniq ID to defensive units
		/// </summary>
		private const int defenderUnitStartUniqId = 1000;
		/// <summary>
		/// Starts offering the Uniq ID to defensive buildings
		/// </summary>
		private const int defenderBuildingStartUniqId = 2000;


		/// <summary>
		/// The MapModel instance
		/// </summary>
		private MapModel mapModel;
		/// <summary>
		/// The UserModel instance
		/// </summary>
		private UserModel userModel;
		/// <summary>
		/// The UnitModel instance
		/// </summary>
		private UnitModel unitModel;
		/// <summary>
		/// The list of enemy buildings (defense Buildings only)
		/// </summary>
		private IList<Block> buildings;
		/// <summary>
		/// The list of enemy Units
		/// </summary>
		private IList<UnitBehaviour> enemyUnits;
		/// <summary>
		/// The list of blocks where the attacker units can spawn
		/// </summary>
		private List<Block> entersSpawnPoints;

		/// <summary>
		/// The time events modifiers. Used to spread the time over concurrent events
		/// </summary>
		private IDictionary<ItemBehaviour, int> timeSpreader;
		/// <summary>
		/// The attacker units count. Modifies during battle.
		/// </summary>
		private int availableAttackerUnitsCount;
		/// <summary>
		/// The total attacker units killed count
		/// </summary>
		private int totalUnitsKilled;
		/// <summary>
		/// The total attacker units retreated count
		/// </summary>
		private int totalUnitsRetreated;
		/// <summary>
		/// The list of attacker units spawned
		/// </summary>
		private List<UnitBehaviour> attackerUnitSpawned;
		/// <summary>
		/// The replay actions of the defendser structure items (only when isReplay = false)
		/// </summary>
		private IDictionary<int, ReplayItemActions> defenserBuildingActions;
		/// <summary>
		/// The replay actions of the defendser units (only when isReplay = false)
		/// </summary>
		private IDictionary<int, ReplayItemActions> defenserUnitActions;
		/// <summary>
		/// The replay actions of the attacker units (only when isReplay = false)
		/// </summary>
		private IDictionary<int, ReplayItemActions> attackerUnitActions;

		//Anchor to battle Arrow object  
		private GameObject GameArrow;
		//Use for certain economy functions that should not work , example: tutorial 
		public int byPass = 0;
		#endregion

		#region Statics
		/// <summary>
		/// The list of enemy items  (PVE Only)
		/// </summary>
		private static Dictionary<string, int> enemyItems;//enemy items.. 
		#endregion

		#endregion

		#region Public events
		public event EventHandler Win;

		public event EventHandler<ItemEventArgs> BuildingDestroyed;

		public event EventHandler Loose;

		public event EventHandler BattleFinished;

		public event EventHandler<UnitSpawnEventArgs> BattleReplayUnitSpawned;

		public event EventHandler LootedResourcesUpdate;
		#endregion

		#region Constructors
		public BattleModel()
		{
		}
		#endregion

		#region Public enums
		public enum BattleType
		{
			None,
			Visit,
			AutoAttack,
			PVP,
			PVE,
			Replay
		}

		public enum BattleStatus
		{
			None,
			Win,
			Loose
		}

		public enum BattleActionResult
		{
			Win,
			Loose
		}
		#endregion

		#region Properties

		#region Battle Service Related Properties
		/// <summary>
		/// Gets or sets the type of the battle.
		/// </summary>
		/// <value>The type of the battle.</value>
		public BattleType Type
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the attacker user identifier.
		/// </summary>
		/// <value>The attacker user identifier.</value>
		public string AttackerUserId
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the attacker user house identifier.
		/// </summary>
		/// <value>The attacker user house identifier.</value>
		public int AttackerHouseId
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the target user identifier.
		/// </summary>
		/// <value>The target user identifier.</value>
		public string TargetUserId
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the gameplay map identifier.
		/// </summary>
		/// <value>The gameplay map identifier.</value>
		public string MapId
		{
			get;
			set;
		}

		public TwoDPoint BarbarianCoords
		{
			get;
			set;
		}
		#endregion

		#region Battle Calc Related Properties
		/// <summary>
		/// Gets or sets the battle map.
		/// </summary>
		/// <value>The battle map.</value>
		public DataStructures.Map Map
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the name of the target user.
		/// </summary>
		/// <value>The name of the target user.</value>
		public string TargetUserName
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the lootable resources.
		/// </summary>
		/// <value>The lootable resources.</value>
		public int[] LootableResources
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the challenge reward.
		/// </summary>
		/// <value>The challenge reward.</value>
		public int[] ChallengeReward
		{
			get;
			set;
		}

		public int ChallengeLevel
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the units to be used in battle.
		/// </summary>
		/// <value>The units.</value>
		public IDictionary<int, int> Units
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the attacker unit researches.
		/// </summary>
		/// <value>The attacker unit researches.</value>
		public UnitResearchVO[] AttackerUnitResearches
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the result of the battle.
		/// </summary>
		/// <value>The battle result.</value>
		public BattleResult BattleResult
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the replay.
		/// </summary>
		/// <value>The replay.</value>
		public Replay Replay
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the target user house identifier.
		/// </summary>
		/// <value>The target user house identifier.</value>
		public int TargetUserHouseId
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="BattleModel"/> target user is liked.
		/// </summary>
		/// <value><c>true</c> if target user is liked; otherwise, <c>false</c>.</value>
		public bool TargetUserIsLiked
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the total target user likes.
		/// </summary>
		/// <value>The target user likes.</value>
		public int TargetUserLikes
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the target user unit researches.
		/// </summary>
		/// <value>The target user unit researches.</value>
		public UnitResearchVO[] TargetUserUnitResearches
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="BattleModel"/> attacker has units.
		/// </summary>
		/// <value><c>true</c> if attacker has units; otherwise, <c>false</c>.</value>
		public bool AttackerHasUnits
		{
			get;
			set;
		}

		/// <summary>
		/// The Battle Status
		/// </summary>
		public BattleStatus Status
		{
			get;
			private set;
		}

		/// <summary>
		/// The dictionary of all battle items
		/// </summary>
		/// <value>A dictionary where the key is the Uniq Gameplay ID of the item, and the value is the logic of hte item itself.</value>
		public IDictionary<int, ItemBehaviour> BattleItems
		{
			get;
			private set;
		}
		#endregion

		#endregion

		#region IModel implementation

		/// <summary>
		/// Updates the result of one battle and prepares to process it.
		/// </summary>
		/// <param name="result">The result of the battle.</param>
		public void UpdateBattleResult(BattleResult result)
		{
			// The unit sets gathered during the battle carry over. Everything else comes from the
			// incoming result.
			result.AttackerUnitsSet = BattleResult.AttackerUnitsSet;
			result.DefenserUnitsSet = BattleResult.DefenserUnitsSet;
			BattleResult = result;
		}

		/// <summary>
		/// Intializes this instance.
		/// </summary>
		public override void InitModel()
		{
			BattleResult = new BattleResult();
			Replay = new Replay();
			Units = new SortedDictionary<int, int>();
			timeSpreader = new Dictionary<ItemBehaviour, int>();
			availableAttackerUnitsCount = 0;
			attackerUnitSpawned = new List<UnitBehaviour>();
			totalUnitsKilled = 0;
			totalUnitsRetreated = 0;
			Status = BattleStatus.None;
			TargetUserId = string.Empty;
			MapId = string.Empty;
			TargetUserName = string.Empty;
			// One slot per Resource value, indexed by the resource id cast to int.
			LootableResources = new int[(int)Resource.NumberOfEnums];
			ChallengeReward = new int[(int)Resource.NumberOfEnums];
			TargetUserHouseId = -1;
			TargetUserIsLiked = false;
			TargetUserLikes = 0;
			AttackerHasUnits = false;
			defenserBuildingActions = new Dictionary<int, ReplayItemActions>();
			defenserUnitActions = new Dictionary<int, ReplayItemActions>();
			attackerUnitActions = new Dictionary<int, ReplayItemActions>();
			BattleItems = new Dictionary<int, ItemBehaviour>();
		}

		/// <summary>
		/// Starts the battle model after the data manager initializes the models.
		/// </summary>
		public override void StartModel()
		{
			mapModel = DataManager.Instance.Get<MapModel>();
			unitModel = DataManager.Instance.Get<UnitModel>();
			userModel = DataManager.Instance.Get<UserModel>();
		}
		#endregion

		#region Service Related Methods
		/// <summary>
		/// Starts the battle.
		/// </summary>
		public void StartBattle()
		{
			switch (Type)
			{
				case BattleType.PVP:
				case BattleType.PVE:
				StartBattleCommand startBattleCommand = new StartBattleCommand();
				startBattleCommand.Execute();
				// Spawn times of recorded items are measured from this moment.
				Replay.StartTime = Time.timeSinceLevelLoad;
				break;
				case BattleType.Replay:
				// In Replay every recorded item is scheduled by its SpawnTime, which is already
				// relative to the recorded start.
				foreach (ReplayItemActions itemActions in Replay.DefenderBuildingActions)
				{
					StartCoroutine(OnBattleReplayDefenderBuildingActivated(itemActions));
				}
				foreach (ReplayItemActions itemActions in Replay.DefenderUnitActions)
				{
					StartCoroutine(OnBattleReplayDefenderUnitSpawned(itemActions));
				}
				foreach (ReplayItemActions itemActions in Replay.AttackerUnitActions)
				{
					StartCoroutine(OnBattleReplayUnitSpawned(itemActions));
				}
				StartCoroutine(OnBattleReplayRetreat(Replay));
				StartCoroutine(OnBattleReplayEnd(Replay));
				break;
			}

			// Building unique ids are 2000 plus the index in this list, so a replay matches its
			// buildings only when the list has the same order as when the battle was recorded.
			buildings = mapModel.BuildingsByCategory[BuildingCategory.None];
			int buildingsCount = buildings.Count;
			for (int i = 0; i < buildingsCount; i++)
			{
				if (buildings[i].IsAttackable)
				{
					AddDefenserBuilding(buildings[i].Building, defenderBuildingStartUniqId + i);
				}
			}
				
			// enemyUnits is filled by InitUnits, called at the end of InitBattle, so InitBattle
			// must run before StartBattle.
			int enemyUnitsCount = enemyUnits.Count;
			for (int i = 0; i < enemyUnitsCount; i++)
			{
				Block initialBlock = mapModel.GetBlock(enemyUnits[i].MapPositionComponent.NodeCoords.X, enemyUnits[i].MapPositionComponent.NodeCoords.Y);
				// Unit ids stay below the building range only while there are fewer than 1000
				// enemy units.
				int uniqId = defenderUnitStartUniqId + i;
				switch (Type)
				{
					case BattleType.Replay:
					// A unit is moved to its recorded spawn block. When no recorded entry has its
					// id, it keeps its current block.
					foreach (ReplayItemActions itemActions in Replay.DefenderUnitActions)
					{
						if (itemActions.ItemUniqId == uniqId)
						{
							initialBlock = mapModel.GetBlock(itemActions.ItemSpawnBlock.X, itemActions.ItemSpawnBlock.Y);
							break;
						}
					}
					enemyUnits[i].MapPositionComponent.NodeCoords = initialBlock.Coords;
					enemyUnits[i].transform.position = mapModel.GetBlockPosition(initialBlock.Coords.X, initialBlock.Coords.Y, 1);
					enemyUnits[i].State = UnitBehaviour.UnitState.Idle;
					// InitUnits hid these units for Replay; they reappear only once placed.
					enemyUnits[i].gameObject.SetActive(true);
					break;
				}
				SpawnDefenserUnit(enemyUnits[i], uniqId, initialBlock);
			}
		}

		private IEnumerator OnBattleReplayRetreat(Replay replay)
		{
			// A RetreatTime that is not later than StartTime skips the retreat step. Otherwise
			// units spawned by that time move at double speed.
			if (replay.RetreatTime > replay.StartTime)
			{
				yield return new WaitForSeconds(replay.RetreatTime - replay.StartTime);
				int attackerUnitsSpawnedCount = attackerUnitSpawned.Count;
				for (int i = 0; i < attackerUnitsSpawnedCount; i++)
				{
					attackerUnitSpawned[i].StatsComponent.speed *= 2;
				}
			}
		}

		private IEnumerator OnBattleReplayEnd(Replay replay)
		{
			yield return new WaitForSeconds(replay.EndTime - replay.StartTime);
			// Only the two BattleActionResult values end the battle; any other stored value leaves
			// it running.
			switch ((BattleActionResult)replay.BattleResult)
			{
				case BattleActionResult.Win:
				OnWin();
				break;
				case BattleActionResult.Loose:
				OnLoose();
				break;
			}
		}

		private IEnumerator OnBattleReplayDefenderBuildingActivated(ReplayItemActions itemActions)
		{
			yield return new WaitForSeconds(itemActions.SpawnTime);
			PlayActions(itemActions);	
		}

		private IEnumerator OnBattleReplayDefenderUnitSpawned(ReplayItemActions itemActions)
		{
			yield return new WaitForSeconds(itemActions.SpawnTime);
			PlayActions(itemActions);
		}

		private IEnumerator OnBattleReplayUnitSpawned(ReplayItemActions unitActions)
		{
			yield return new WaitForSeconds(unitActions.SpawnTime);
			if (BattleReplayUnitSpawned != null)
			{
				// Raised before PlayActions so a handler can create the unit and add it to
				// BattleItems under ItemUniqId. The action coroutines look the unit up by that id.
				BattleReplayUnitSpawned(this, new UnitSpawnEventArgs(unitActions.ItemUniqId, unitActions.ItemId, new TwoDPoint(unitActions.ItemSpawnBlock.X, unitActions.ItemSpawnBlock.Y)));
			}
			PlayActions(unitActions);

		}

		/// <summary>
		/// Plays the actions.
		/// </summary>
		private void PlayActions(ReplayItemActions unitActions)
		{
			// Each action runs as its own coroutine that waits its Time from now. Unknown action
			// names are ignored.
			foreach (RecordableAction anAction in unitActions.Actions)
			{
				switch (anAction.ActionName)
				{
					case "Move":
					StartCoroutine(PlayMoveActions(unitActions.ItemUniqId, anAction));
					break;
					case "StopMove":
					StartCoroutine(PlayStopMoveActions(unitActions.ItemUniqId, anAction));
					break;
					case "Attack":
					StartCoroutine(PlayAttackActions(unitActions.ItemUniqId, anAction));
					break;
					case "CancelAttack":
					StartCoroutine(PlayCancelAttackActions(unitActions.ItemUniqId, anAction));
					break;
					case "ReceiveDamage":
					StartCoroutine(PlayReceiveDamageActions(unitActions.ItemUniqId, anAction));
					break;
					case "Destroy":
					StartCoroutine(PlayDestroyActions(unitActions.ItemUniqId, anAction));
					break;
				}
			}
		}

		private IEnumerator PlayMoveActions(int uniqUnitId, RecordableAction action)
		{
			yield return new WaitForSeconds(action.Time);
			// Only units move. Ground units use grid movement and air units use linear movement.
			if (BattleItems[uniqUnitId] is UnitBehaviour)
			{
				UnitBehaviour unit = BattleItems[uniqUnitId] as UnitBehaviour;
				switch (unit.StatsComponent.movementType)
				{
					case MovementType.Ground:
					unit.GridMovementComponent.PlayMoveAction(action.MoveActions);
					break;
					case MovementType.Air:
					unit.LinearMovementComponent.PlayMoveAction(action.MoveActions);
					break;
				}
			}
		}

		private IEnumerator PlayStopMoveActions(int uniqUnitId, RecordableAction action)
		{
			yield return new WaitForSeconds(action.Time);
			if (BattleItems[uniqUnitId] is UnitBehaviour)
			{
				UnitBehaviour unit = BattleItems[uniqUnitId] as UnitBehaviour;
				switch (unit.StatsComponent.movementType)
				{
					case MovementType.Ground:
					unit.GridMovementComponent.PlayStopMoveAction();
					break;
					case MovementType.Air:
					unit.LinearMovementComponent.PlayStopMoveAction();
					break;
				}
			}
		}

		private IEnumerator PlayAttackActions(int uniqUnitId, RecordableAction action)
		{
			yield return new WaitForSeconds(action.Time);
			// The BattleItems indexer throws when the id was never registered.
			BattleItems[uniqUnitId].OffensiveComponent.PlayAttackAction(action.LinkedItemId);
		}

		private IEnumerator PlayCancelAttackActions(int uniqUnitId, RecordableAction action)
		{
			yield return new WaitForSeconds(action.Time);
			BattleItems[uniqUnitId].OffensiveComponent.PlayCancelAttackAction(action.CancelAttack);
		}

		private IEnumerator PlayReceiveDamageActions(int uniqUnitId, RecordableAction action)
		{
			yield return new WaitForSeconds(action.Time);
			BattleItems[uniqUnitId].DefensiveComponent.PlayReceiveDamageAction(action.LinkedItemId);
		}

		private IEnumerator PlayDestroyActions(int uniqUnitId, RecordableAction action)
		{
			yield return new WaitForSeconds(action.Time);
			BattleItems[uniqUnitId].DefensiveComponent.PlayDestroyAction();
		}

		public void InitBattleTimer()
		{
			switch (Type)
			{
				case BattleType.PVP:
				case BattleType.PVE:
				// Only live battles record InitTime; Replay keeps the recorded one.
				Replay.InitTime = Time.timeSinceLevelLoad;
				break;
				case BattleType.Replay:
				break;
			}
		}

		/// <summary>
		/// Initializes the battle.
		/// </summary>
		public void InitBattle()
		{
			int spawnsCount = mapModel.Map.enters.Length;
			// One pooled flag per enter plus the category-None buildings, minus one. For example,
			// 3 enters and 10 buildings give a pool capped at 12 instances.
			int poolAmount = spawnsCount + mapModel.BuildingsByCategory[BuildingCategory.None].Count - 1;
			PoolManager.Get("SpawnPoints").Preload(new PrefabPool()
			{
				prefab = DungeonGameResources.Load(DungeonGameResources.ResourceType.SpawnPoints, "SpawnPoint"),
				preloadAmount = poolAmount,
				limitInstances = true,
				limitAmount = poolAmount
			});

			entersSpawnPoints = new List<Block>(spawnsCount);
			Block enterBlock;
			// Integer division, so a margin of 10 and an active margin of 4 move each spawn point
			// 3 blocks from its enter block.
			int margin = (mapModel.Map.margin - mapModel.Map.activeMargin) / 2;
			for (int i = 0; i < spawnsCount; i++)
			{
				int offsetMultiplierX = 0;
				int offsetMultiplierY = 0;
				enterBlock = mapModel.ComputeEnterBlock(mapModel.Map.enters[i]);
				// An enter value other than these four leaves both multipliers at 0, so the spawn
				// point is the enter block itself.
				switch (mapModel.Map.enters[i])
				{
					case Direction.West:
					offsetMultiplierX = 1;
					offsetMultiplierY = 0;
					break;
					case Direction.South:
					offsetMultiplierX = 0;
					offsetMultiplierY = 1;
					break;
					case Direction.East:
					offsetMultiplierX = -1;
					offsetMultiplierY = 0;
					break;
					case Direction.North:
					offsetMultiplierX = 0;
					offsetMultiplierY = -1;
					break;
				}
				int spawnPointNodeX = enterBlock.Coords.X + offsetMultiplierX * margin;
				int spawnPointNodeY = enterBlock.Coords.Y + offsetMultiplierY * margin;
				Block spawnPointBlock = mapModel.GetBlock(spawnPointNodeX, spawnPointNodeY);
				// To ensure there is a route during the tutorial only the West spawn point is enabled
				if (DataManager.Instance.Get<UserModel>().TutorialSteps.Count > 0 && mapModel.Map.enters[i] != Direction.West)
				{
				}
				else
				{
					spawnPointBlock.IsSpawnPoint = true;
				}
				entersSpawnPoints.Add(spawnPointBlock);
				//Configure Spawn flag
				Vector3 spawnPointPosition = mapModel.GetBlockPosition(spawnPointNodeX, spawnPointNodeY, 1);
				spawnPointPosition.z = -999;
				UnityEngine.Object spawnPointPrefab = DungeonGameResources.Load(DungeonGameResources.ResourceType.SpawnPoints, "SpawnPoint");
				GameObject spawnPointGO = PoolManager.Get("SpawnPoints").Spawn(spawnPointPrefab, spawnPointPosition, Quaternion.identity);
				spawnPointBlock.Flag = spawnPointGO.GetComponent<SpawnFlagBehaviour>();
				// With EnterSpawnPointInfluence 2 this covers a 5 by 5 square. Every block except
				// the spawn point takes it as ParentNode, so the square counts as one main block.
				for (int j = -EnterSpawnPointInfluence; j <= EnterSpawnPointInfluence; j++)
				{
					for (int k = -EnterSpawnPointInfluence; k <= EnterSpawnPointInfluence; k++)
					{
						Block closeBlock = mapModel.GetBlock(spawnPointNodeX + j, spawnPointNodeY + k);
						if (closeBlock != spawnPointBlock)
						{
							closeBlock.ParentNode = spawnPointBlock;
							//Activates the blocks in line with the spawn point that lie towards the inside of the map
							//If the entry is at the West or East
							if (k == 0 && ((offsetMultiplierX > 0 && j > 0) || (offsetMultiplierX < 0 && j < 0)) || 
								j == 0 && ((offsetMultiplierY > 0 && k > 0) || (offsetMultiplierY < 0 && k < 0)))
							{
								closeBlock.Activate();
							}
						}
					}
				}
			}
			// Runs last, and is what fills enemyUnits for StartBattle.
			InitUnits();
		}

		#region Defense and Attack Control Methods

		/// <summary>
		/// Adds a defenser building to the battle.
		/// </summary>
		/// <param name="building">The defensive building.</param>
		/// <param name="buildingUniqId">The building id.</param>
		public void AddDefenserBuilding(BuildingBehaviour building, int buildingUniqId)
		{
			building.name = buildingUniqId.ToString();
			switch (Type)
			{
				case BattleType.PVP:
				case BattleType.PVE:
				building.StartRecording();
				break;
			}

			switch (Type)
			{
				case BattleType.PVP:
				case BattleType.PVE:
				// Dictionary.Add throws on a duplicate key, so each unique id may be registered
				// once until ResetModel clears the dictionaries.
				defenserBuildingActions.Add(buildingUniqId, new ReplayItemActions()
				{
					ItemUniqId = buildingUniqId,
					SpawnTime = Time.timeSinceLevelLoad - Replay.StartTime
				});
				break;
			}

			// ResetModel removes these handlers only for buildings that are still attackable.
			building.DefensiveComponent.Destroyed += BuildingDefensiveComponentDestroyed;
			building.DefensiveComponent.Attacked += BuildingDefensiveComponentAttacked;
			BattleItems.Add(buildingUniqId, building);
		}

		private void BuildingDefensiveComponentAttacked(object sender, ItemEventArgs e)
		{
			BuildingBehaviour building = ((DefensiveComponent)sender).gameObject.GetComponent<BuildingBehaviour>();
			if (building.BuildingData.Category == BuildingCategory.Storage)
			{
				float destructionPercentage = 1 - building.StatsComponent.health / building.BuildingData.Levels[building.StatsComponent.level].Health;
				int looted = (int)Mathf.Floor(LootableResources[(int)building.StatsComponent.resourceId] * destructionPercentage);
				// The looted amount is assigned, not added, so each hit replaces the previous
				// figure for that resource.
				BattleResult.AttackerLootedResources[(int)building.StatsComponent.resourceId] = looted;
				OnLootedResourcesUpdate();
			}
		}

		private void OnLootedResourcesUpdate()
		{
			if (LootedResourcesUpdate != null)
			{
				LootedResourcesUpdate(this, System.EventArgs.Empty);
			}
		}

		/// <summary>
		/// Initializes defenser and attacker units.
		/// </summary>
		private void InitUnits()
		{
			// Reset first, so a repeated call does not add counts on top of an earlier total.
			availableAttackerUnitsCount = 0;
			//Prepare the battle result base path to be used in battle
			foreach (KeyValuePair<int, int> unit in Units)
			{
				BattleResult.AttackerUnitsSet.Add(new BattleResultUnit()
				{
					Id = unit.Key, 
					Count = unit.Value,
					Dead = 0,
					Spawned = 0
				});
				// Total of all unit counts. Units {3: 5, 7: 2} give 7.
				availableAttackerUnitsCount += unit.Value;
			}

			//Collects the enemy units
			enemyUnits = DataManager.Instance.Get<UnitModel>().GetEnemyUnits(AttackerUserId);
			int unitsCount = enemyUnits.Count;
			for (int i = 0; i < unitsCount; i++)
			{
				if (Type == BattleType.Replay)
				{
					// Hidden in Replay until StartBattle places each unit on its recorded block.
					enemyUnits[i].gameObject.SetActive(false);
				}
				AddToDefensiveUnits(enemyUnits[i].UnitData.id);
			}
		}

		/// <summary>
		/// Adds to defensive units.
		/// </summary>
		/// <param name="unitId">Unit identifier.</param>
		private void AddToDefensiveUnits(int unitId)
		{
			// DefenserUnitsSet keeps one entry per unit id, and Count tallies the units with that
			// id.
			bool added = false;
			foreach (BattleResultUnit unit in BattleResult.DefenserUnitsSet)
			{
				if (unit.Id == unitId)
				{
					unit.Count++;
					added = true;
					break;
				}
			}
			if (!added)
			{
				BattleResult.DefenserUnitsSet.Add(new BattleResultUnit()
				{
					Id = unitId,
					Count = 1,
					Dead = 0,
					Spawned = 0
				}); 
			}
		}

		/// <summary>
		/// Gets the level of an attacker unit.
		/// </summary>
		/// <returns>The attacker unit level.</returns>
		/// <param name="unitId">Unit identifier.</param>
		public int GetAttackerUnitLevel(int unitId)
		{
			if (AttackerUnitResearches != null)
			{
				foreach (UnitResearchVO aResearch in AttackerUnitResearches)
				{
					if (aResearch.Id == unitId)
					{
						return aResearch.Level;
					}
				}
			}
			// 0 when there is no research list or no entry for the unit.
			return 0;
		}

		/// <summary>
		/// Gets the level of a defender unit.
		/// </summary>
		/// <returns>The defender unit level.</returns>
		/// <param name="unitId">Unit identifier.</param>
		public int GetDefenderUnitLevel(int unitId)
		{
			if (TargetUserUnitResearches != null)
			{
				foreach (UnitResearchVO aResearch in TargetUserUnitResearches)
				{
					if (aResearch.Id == unitId)
					{
						return aResearch.Level;
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Battles the defensive building destroyed.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		private void BuildingDefensiveComponentDestroyed(object sender, ItemEventArgs e)
		{
			BuildingBehaviour building = (BuildingBehaviour)e.Item;
			//If the building is a resource storage we need to update the looted resources
			if (building.BuildingData.Category == BuildingCategory.Storage)
			{
				// A destroyed storage yields its whole lootable amount.
				BattleResult.AttackerLootedResources[(int)building.StatsComponent.resourceId] = LootableResources[(int)building.StatsComponent.resourceId];
				OnLootedResourcesUpdate();
			}
			//If a event exists we notify the subscriber a building was destroyed
			if (BuildingDestroyed != null)
			{
				if (BuildingDestroyed != null)
				{
					BuildingDestroyed(this, e);
				}
			}
			//If the building is the town hall the attacker won
			if (building.BuildingData.Category == BuildingCategory.Resource)
			{
				// A destroyed building of category Resource ends the battle as a win.
				OnWin();
			}
		}

		/// <summary>
		/// On win the attacker wins
		/// </summary>
		private void OnWin()
		{
			// The status check makes repeated calls for the same outcome do nothing.
			if (Status != BattleStatus.Win)
			{
				switch (Type)
				{
					case BattleType.PVP:
					case BattleType.PVE:
					Replay.EndTime = Time.timeSinceLevelLoad;
					Replay.BattleResult = (int)BattleActionResult.Win;
					break;
				}
				DeactivateAllUnits();
				if (Win != null)
				{
					// Win handlers still see the previous Status, because it is set only after the
					// event.
					Win(this, System.EventArgs.Empty);
				}
				Status = BattleStatus.Win;
				// ProcessBattleResult reads Status, so Status has to be set first.
				ProcessBattleResult();
				// After a win, BattleFinished comes from DestroyNextBuilding once no building is
				// left. After a loss it is raised at once.
				DestroyRemainingBuildings();
			}
		}

		/// <summary>
		/// On loose the attacker losses
		/// </summary>
		private void OnLoose()
		{
			if (Status != BattleStatus.Loose)
			{
				switch (Type)
				{
					case BattleType.PVP:
					case BattleType.PVE:
					Replay.EndTime = Time.timeSinceLevelLoad;
					Replay.BattleResult = (int)BattleActionResult.Loose;
					break;
				}
				DeactivateAllUnits();
				if (Loose != null)
				{
					Loose(this, System.EventArgs.Empty);
				}
				Status = BattleStatus.Loose;
				ProcessBattleResult();
				OnBattleFinished();
			}
		}

		/// <summary>
		/// Events the battle finished.
		/// </summary>
		private void OnBattleFinished()
		{
			if (BattleFinished != null)
			{
				BattleFinished(this, System.EventArgs.Empty);
			}
		}

		/// <summary>
		/// Processes the result of the battle.
		/// </summary>
		private void ProcessBattleResult()
		{
			BattleResult.IsVictory = Status == BattleStatus.Win;
			switch (Type)
			{
				case BattleType.AutoAttack:
				EndBarbarianChallengeCommand endBarbarianChallengeCommand = new EndBarbarianChallengeCommand(BattleResult.BattleId, BattleResult); 
				endBarbarianChallengeCommand.Execute();
				break;
				case BattleType.PVP:
				case BattleType.PVE:
				if (Status == BattleStatus.Win)
				{
					// The LootableResources array itself is stored here, not a copy. ResetModel
					// later gives LootableResources a new array.
					BattleResult.AttackerLootedResources = LootableResources;
				}
				else
				{
					IList<Block> storages = mapModel.BuildingsByCategory[BuildingCategory.Storage];
					foreach (Block storage in storages)
					{
						// Each storage yields its lootable amount times the fraction of health it
						// lost, rounded down.
						float destructionPercentage = 1 - storage.Building.StatsComponent.health / storage.Building.StatsComponent.maxHealth;
						int resourceId = storage.Building.BuildingData.ResourceId;
						BattleResult.AttackerLootedResources[resourceId] = (int)Mathf.Floor(LootableResources[resourceId] * destructionPercentage);
					}
				}

				EndBattleCommand endBattleCommand = new EndBattleCommand(BattleResult.BattleId, BattleResult);
				endBattleCommand.Execute();

				// Recordings are gathered and sent only when replays are enabled in the game
				// config.
				if (DataManager.Instance.Get<ConfigModel>().GameConfig.EnableReplay){
					
				Replay.DefenderBuildingActions = new ReplayItemActions[defenserBuildingActions.Count];
				Replay.DefenderUnitActions = new ReplayItemActions[defenserUnitActions.Count];
				Replay.AttackerUnitActions = new ReplayItemActions[attackerUnitActions.Count];

				int i = 0;
				foreach (KeyValuePair<int, ReplayItemActions> aBuildingAction in defenserBuildingActions)
				{
					Replay.DefenderBuildingActions[i] = aBuildingAction.Value;
					// Every key in the action dictionaries must also be in BattleItems, or this
					// lookup throws.
					Replay.DefenderBuildingActions[i].Actions = BattleItems[aBuildingAction.Key].Recording.ToArray();		
					i++;
				}

				i = 0;
				foreach (KeyValuePair<int, ReplayItemActions> aUnitAction in defenserUnitActions)
				{
					Replay.DefenderUnitActions[i] = aUnitAction.Value;
					Replay.DefenderUnitActions[i].Actions = BattleItems[aUnitAction.Key].Recording.ToArray();
					i++;
				}

				i = 0;
				foreach (KeyValuePair<int, ReplayItemActions> aUnitAction in attackerUnitActions)
				{
					Replay.AttackerUnitActions[i] = aUnitAction.Value;
					Replay.AttackerUnitActions[i].Actions = BattleItems[aUnitAction.Key].Recording.ToArray();
					i++;
				}

				ProcessReplay();
				}
				break;
			}
		}

		private void ProcessReplay()
		{
			UpdateReplayCommand updateReplayCommand = new UpdateReplayCommand(BattleResult.BattleId, Replay);
			updateReplayCommand.Execute();
		}

		/// <summary>
		/// Spawns the defenser unit.
		/// </summary>
		/// <param name="spawnedUnit">The spawned defenser unit.</param>
		/// <param name="unitUniqId">Unit uniq gameplay id.</param>
		public void SpawnDefenserUnit(UnitBehaviour spawnedUnit, int unitUniqId, Block block)
		{
			spawnedUnit.name = unitUniqId.ToString();
			switch (Type)
			{
				case BattleType.PVP:
				case BattleType.PVE:
				spawnedUnit.StartRecording();
				break;
			}
			//Find the unit on the result and increment the spawned counter
			foreach (BattleResultUnit unit in BattleResult.DefenserUnitsSet)
			{
				if (unit.Id == spawnedUnit.UnitData.id)
				{
					unit.Spawned++;
					switch (Type)
					{
						case BattleType.PVP:
						case BattleType.PVE:
						defenserUnitActions.Add(unitUniqId, new ReplayItemActions()
						{
							ItemUniqId = unitUniqId,
							ItemId = unit.Id,
							SpawnTime = Time.timeSinceLevelLoad - Replay.StartTime,
							ItemSpawnBlock = new ReplayUnitActionSpawnCoord()
							{
								X = block.Coords.X,
								Y = block.Coords.Y
							}
						});
						break;
					}
					spawnedUnit.DefensiveComponent.Destroyed += OnDefenserUnitDestroyed;
					BattleItems.Add(unitUniqId, spawnedUnit);
					break;
				}
			}
		}

		/// <summary>
		/// Spawns the attacker unit.
		/// </summary>
		/// <param name="spawnedUnit">The spawned attacker unit.</param>
		/// <param name="unitUniqId">Unit uniq gameplay id.</param>
		public void SpawnAttackerUnit(UnitBehaviour spawnedUnit, int unitUniqId, Block block)
		{
			// An attacker unit is registered only when its id is among Units. Otherwise it gets no
			// name, no replay entry and no Destroyed handler.
			foreach (BattleResultUnit unit in BattleResult.AttackerUnitsSet)
			{
				if (unit.Id == spawnedUnit.UnitData.id)
				{
					spawnedUnit.name = unitUniqId.ToString();
					unit.Spawned++;
					switch (Type)
					{
						case BattleType.PVP:
						case BattleType.PVE:
						attackerUnitActions.Add(unitUniqId, new ReplayItemActions()
						{
							ItemUniqId = unitUniqId,
							ItemId = unit.Id,
							SpawnTime = Time.timeSinceLevelLoad - Replay.StartTime,
							ItemSpawnBlock = new ReplayUnitActionSpawnCoord()
							{
								X = block.Coords.X,
								Y = block.Coords.Y
							}
						});
						break;
					}

					//Battle tutorial stops
					if (DataManager.Instance.Get<UserModel>().TutorialSteps.Count > 0 && unit.Spawned >= 4)//En el tutorial si se sueltan mas de 4 tropas deja de aparecer la flecha .
					{
						HOTween.Kill(GameArrow.transform);
						GameArrow.SetActive(false);
					}

					spawnedUnit.DefensiveComponent.Destroyed += OnAttackerUnitDestroyed;
					attackerUnitSpawned.Add(spawnedUnit);
					BattleItems.Add(unitUniqId, spawnedUnit);
					break;
				}
			}
		}

		/// <summary>
		/// Raises the attacker unit destroyed event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		private void OnAttackerUnitDestroyed(object sender, DG.Gameplay.ItemEventArgs e)
		{
			KillAttackerUnit(e.Item as DG.Gameplay.UnitBehaviour);
		}

		/// <summary>
		/// Kills a attacker unit.
		/// </summary>
		/// <param name="killedUnit">Killed unit.</param>
		public void KillAttackerUnit(UnitBehaviour killedUnit)
		{
			foreach (BattleResultUnit unit in BattleResult.AttackerUnitsSet)
			{
				if (unit.Id == killedUnit.UnitData.id)
				{
					unit.Dead++;
					totalUnitsKilled++;
					// The count never goes below zero.
					if (availableAttackerUnitsCount > 0)
					{
						availableAttackerUnitsCount--;
						// The battle is lost when every attacker still available has retreated.
						// For example, 5 available with 2 retreated reaches this after 3 kills.
						if (availableAttackerUnitsCount == totalUnitsRetreated)
						{
							OnLoose();
						}
					}
					break;
				}
			}
		}

		/// <summary>
		/// Raises the defenser unit destroyed event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		private void OnDefenserUnitDestroyed(object sender, DG.Gameplay.ItemEventArgs e)
		{
			KillDefenserUnit(e.Item as DG.Gameplay.UnitBehaviour);
		}

		/// <summary>
		/// Kills a defenser unit.
		/// </summary>
		/// <param name="killedUnit">Killed unit.</param>
		public void KillDefenserUnit(UnitBehaviour killedUnit)
		{
			foreach (BattleResultUnit unit in BattleResult.DefenserUnitsSet)
			{
				if (unit.Id == killedUnit.UnitData.id)
				{
					unit.Dead++;
					break;
				}
			}
		}

		/// <summary>
		/// Retreats the attacker unit.
		/// </summary>
		/// <param name="id">Attacker unit id.</param>
		public void RetreatAttackerUnit(int id)
		{
			foreach (BattleResultUnit unit in BattleResult.AttackerUnitsSet)
			{
				if (unit.Id == id)
				{
					unit.Retreated++;
					totalUnitsRetreated++;
					// The same loss rule reached from the retreat side.
					if (totalUnitsRetreated == availableAttackerUnitsCount)
					{
						OnLoose();
					}
					break;
				}
			}
		}

		/// <summary>
		/// Deactivates all units.
		/// </summary>
		private void DeactivateAllUnits()
		{
			int unitsCount = unitModel.Units.Count;
			for (int i = 0; i < unitsCount; i++)
			{
				unitModel.Units[i].Deactivate();
			}
		}

		/// <summary>
		/// Retreats the battle.
		/// </summary>
		public void RetreatBattle()
		{
			switch (Type)
			{
				case BattleType.PVP:
				case BattleType.PVE:
				Replay.RetreatTime = Time.timeSinceLevelLoad;
				break;
			}
			switch (Type)
			{
				case BattleType.PVP:
				case BattleType.PVE:
				// From here on only spawned units that are still alive count. With 10 units, 4
				// spawned and 1 killed, 3 remain; 0 remaining loses at once.
				availableAttackerUnitsCount = attackerUnitSpawned.Count - totalUnitsKilled;
				if (availableAttackerUnitsCount == 0)
				{
					OnLoose();
				}	
				break;
			}
		}

		/// <summary>
		/// Autoes the attack time up.
		/// </summary>
		public void AutoAttackTimeUp()
		{
			switch (Type)
			{
				case BattleType.AutoAttack:
				OnLoose();
				break;
			}
		}
		#endregion

		#region PathFind and Distance Properties and Methods

		/// <summary>
		/// Finds the closest building.
		/// </summary>
		/// <returns><c>true</c>, if closest building was found, <c>false</c> otherwise.</returns>
		/// <param name="unit">Unit.</param>
		/// <param name="bestPath">Best path.</param>
		/// <param name="bestTarget">Best target.</param>
		public bool FindClosestBuilding(UnitBehaviour unit, BuildingCategory buildingCategory, out Path<INode> bestPath, out Vector3 bestPosition, out Block bestTarget)
		{
			// Sentinel for air units, so a building at any real position counts as found.
			Vector3 max = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			bestPath = null;
			bestPosition = max;
			bestTarget = null;

			IList<Block> buildings = mapModel.BuildingsByCategory[buildingCategory];
			int buildingsCount = buildings.Count;
			switch (unit.StatsComponent.movementType)
			{
				case MovementType.Ground:
				Block sourceBlock = mapModel.GetBlock(unit.MapPositionComponent.NodeCoords.X, unit.MapPositionComponent.NodeCoords.Y);
				for (int i = 0; i < buildingsCount; i++)
				{
					if (buildings[i].IsAttackable)
					{
						// Ground units compare the cached path distance and pass checkMainBlock
						// true. Buildings with no path are skipped.
						Path<INode> path = PathFinderManager.Instance.FindCachedPath(sourceBlock, buildings[i], true);
						if (path != null)
						{
							if (bestPath == null || path.Distance < bestPath.Distance)
							{
								bestTarget = buildings[i];
								bestPath = path;
							}
						}
					}
				}
				break;
				case MovementType.Air:
				Vector3 sourcePosition = unit.transform.position;
				float bestDistance = float.MaxValue;

				for (int i = 0; i < buildingsCount; i++)
				{
					if (buildings[i].IsAttackable)
					{
						Vector3 targetPosition = buildings[i].Building.transform.position;
						// Air units ignore the grid and compare isometric distance only.
						float distance = Utils.Utils.IsometricDistance(sourcePosition, targetPosition, 2f);
						if (distance < bestDistance)
						{
							bestTarget = buildings[i];
							bestPosition = targetPosition;
							bestDistance = distance;
						}
					}
				}
				break;
			}
			return bestTarget != null && (bestPath != null || bestPosition != max);
		}

		/// <summary>
		/// Finds the closest unit.
		/// </summary>
		/// <returns><c>true</c>, if closest unit was found, <c>false</c> otherwise.</returns>
		/// <param name="unit">Unit.</param>
		/// <param name="bestPath">Best path.</param>
		/// <param name="bestTarget">Best target.</param>
		public bool FindClosestUnit(UnitBehaviour unit, out Path<INode> bestPath, out Vector3 bestPosition, out UnitBehaviour bestTarget)
		{
			bestPath = null;
			bestPosition = Vector3.zero;
			bestTarget = null;

			AttackType attackType = unit.StatsComponent.attackType;
			IList<UnitBehaviour> enemyUnits = unitModel.GetEnemyUnits(unit.StatsComponent.ownerId);
			int enemyUnitsCount = enemyUnits.Count;
			switch (unit.StatsComponent.movementType)
			{
				case MovementType.Ground:
				Block sourceBlock = mapModel.GetBlock(unit.MapPositionComponent.NodeCoords.X, unit.MapPositionComponent.NodeCoords.Y);
				for (int i = 0; i < enemyUnitsCount; i++)
				{
					if (enemyUnits[i].IsAttackable(unit))
					{
						Block targetBlock = mapModel.GetBlock(enemyUnits[i].MapPositionComponent.NodeCoords.X, enemyUnits[i].MapPositionComponent.NodeCoords.Y);
						if (targetBlock.IsWalkable)
						{
							// Only walkable target blocks are tried, and these searches pass
							// checkMainBlock false.
							Path<INode> path = PathFinderManager.Instance.FindCachedPath(sourceBlock, targetBlock, false);
							if (path != null)
							{
								if (bestPath == null || path.Distance < bestPath.Distance)
								{
									bestTarget = enemyUnits[i];
									bestPath = path;
								}
							}
						}
					}
				}
				break;
				case MovementType.Air:
				Vector3 sourcePosition = unit.transform.position;
				float bestDistance = float.MaxValue;

				for (int i = 0; i < enemyUnitsCount; i++)
				{
					if (enemyUnits[i].IsAttackable(unit))
					{
						Vector3 targetPosition = enemyUnits[i].transform.position;
						float distance = Utils.Utils.IsometricDistance(sourcePosition, targetPosition, 2f);
						if (distance < bestDistance)
						{
							bestTarget = enemyUnits[i];
							bestPosition = targetPosition;
							bestDistance = distance;
						}
					}
				}
				break;
			}
			return bestTarget != null && (bestPath != null || bestPosition != Vector3.zero);
		}

		public Block GetRandomEnterSpawnFlag()
		{
			int spawnPointsCount = entersSpawnPoints.Count;
			// The upper bound is exclusive for ints, so any index can come out. The list must be
			// filled by InitBattle, because an empty list throws.
			int index = UnityEngine.Random.Range (0, spawnPointsCount);
			return entersSpawnPoints[index];
		}


		/// <summary>
		/// Finds the closest exit.
		/// </summary>
		/// <returns><c>true</c>, if closest exit was found, <c>false</c> otherwise.</returns>
		/// <param name="unit">Unit.</param>
		/// <param name="bestPath">Best path.</param>
		public bool FindClosestExit(UnitBehaviour unit, out Path<INode> bestPath, out Vector3 bestPosition)
		{
			bestPath = null;
			bestPosition = Vector3.zero;
			int spawnPointsCount = entersSpawnPoints.Count;
			switch (unit.StatsComponent.movementType)
			{
				case MovementType.Ground:
				Block sourceBlock = mapModel.GetBlock(unit.MapPositionComponent.NodeCoords.X, unit.MapPositionComponent.NodeCoords.Y);
				for (int j = 0; j < spawnPointsCount; j++)
				{
					// This may also return a spawn point that is not flagged IsSpawnPoint, such as
					// a non-West enter in the tutorial.
					Path<INode> outPath = PathFinderManager.Instance.FindCachedPath(sourceBlock, entersSpawnPoints[j], false);
					if (outPath != null)
					{
						if (bestPath == null || outPath.Distance < bestPath.Distance)
						{
							bestPath = outPath;
						}
					}
				}
				break;
				case MovementType.Air:
				Vector3 sourcePosition = unit.transform.position;
				float bestDistance = float.MaxValue;
				for (int j = 0; j < spawnPointsCount; j++)
				{
					Vector3 targetPosition = mapModel.GetBlockPosition(entersSpawnPoints[j].Coords.X, entersSpawnPoints[j].Coords.Y, 1);
					float distance = Utils.Utils.IsometricDistance(sourcePosition, targetPosition, 2f);
					if (distance < bestDistance)
					{
						bestPosition = targetPosition;
						bestDistance = distance;
					}
				}
				break;
			}
			return bestPath != null || bestPosition != Vector3.zero;
		}
		#endregion


		public bool HasOffensiveUnits(string userId)
		{
			return unitModel.GetUserTroops(userId).Count > 0;
		}

		public float GetSpreadTime(ItemBehaviour target)
		{
			if (target != null)
			{
				if (!timeSpreader.ContainsKey(target))
				{
					timeSpreader.Add(target, 0);
				}
				// Post-increment gives each target 0, 0.25, 0.5 seconds and so on, one step per
				// call.
				return defaultSpreadTime * timeSpreader[target]++;
			}
			return 0.0f;
		}

		private void DestroyRemainingBuildings()
		{
			// Invoke finds the method by its name string, so renaming DestroyNextBuilding stops
			// the chain without any compile error.
			Invoke("DestroyNextBuilding", 0.5f);
		}

		/// <summary>
		/// Destroys one building per call, 0.5 s apart, and raises BattleFinished when none is
		/// left. Four remaining buildings finish at about 2.5 s.
		/// </summary>
		private void DestroyNextBuilding()
		{
			bool destroyed = false;
			foreach (Block block in buildings)
			{
				// The Unity bool conversion is false for a missing or destroyed component.
				if (block.Building && block.Building.DefensiveComponent != null && block.Building.State != BuildingBehaviour.BuildingState.Destroyed)
				{
					block.Building.DefensiveComponent.Destroy();
					destroyed = true;
					Invoke("DestroyNextBuilding", 0.5f);
					break;
				}
			}
			if (!destroyed)
			{
				OnBattleFinished();
			}
		}

		/// <summary>
		/// Resets this instance.
		/// </summary>
		public override void ResetModel()
		{
			LootableResources = new int[(int)Resource.NumberOfEnums];
			ChallengeReward = new int[(int)Resource.NumberOfEnums];
			if (buildings != null)
			{
				int buildingsCount = buildings.Count;
				for (int i = 0; i < buildingsCount; i++)
				{
					if (buildings[i].IsAttackable)
					{
						buildings[i].Building.DefensiveComponent.Destroyed -= BuildingDefensiveComponentDestroyed;
						buildings[i].Building.DefensiveComponent.Attacked -= BuildingDefensiveComponentAttacked;
					}
				}
				// buildings is the list held in mapModel.BuildingsByCategory, so this empties that
				// list as well.
				buildings.Clear();
			}
				
			foreach (UnitBehaviour unit in attackerUnitSpawned)
			{
				unit.DefensiveComponent.Destroyed -= OnAttackerUnitDestroyed;
			}

			// The lookup uses AttackerUserId, which this method leaves unchanged.
			IList<UnitBehaviour> enemyUnits = DataManager.Instance.Get<UnitModel>().GetEnemyUnits(AttackerUserId);
			int enemyUnitsCount = enemyUnits.Count;
			for (int i = 0; i < enemyUnitsCount; i++)
			{
				enemyUnits[i].DefensiveComponent.Destroyed -= OnDefenserUnitDestroyed;
			}
			if (entersSpawnPoints != null)
			{
				entersSpawnPoints.Clear();
			}
			BattleResult.Reset();
			Units.Clear();
			timeSpreader.Clear();
			availableAttackerUnitsCount = 0;
			attackerUnitSpawned.Clear();
			totalUnitsKilled = 0;
			totalUnitsRetreated = 0;
			Status = BattleStatus.None;
			TargetUserId = string.Empty;
			MapId = string.Empty;
			AttackerHasUnits = false;
			// Cancels pending replay playback and action coroutines.
			StopAllCoroutines();
			defenserBuildingActions.Clear();
			defenserUnitActions.Clear();
			attackerUnitActions.Clear();
			BattleItems.Clear();
		}
		#endregion
	}
}
