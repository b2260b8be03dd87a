/*
 * Runs the barbarian auto-attack battle as a PlayMaker state. OnEnter fetches the models, starts
 * the battle, fills the HUD and builds the troop level list, then spawns an initial share of the
 * attacking units at once. OnUpdate spawns the rest one at a time after random delays and counts
 * the battle clock down once per second. Spawns first use random entry flags. Once a non-military
 * building is destroyed, the BuildingDestroyed handler moves later spawns onto that building's
 * block. The battle ends when the model raises BattleFinished or the clock reaches zero; both send
 * OnBattleFinish to the game FSM, and OnExit detaches every handler OnEnter attached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PridaTor.Utils.Pooling;
using HutongGames.PlayMaker;

using Zenrorel.Core;
using DG.Model;
using DG.VO;
using DG.Gameplay;
using DG.Core;
using DG.Data;
using DG.Utils;
using DG.Stats;

using GameSparks.Core;

namespace HutongGames.PlayMaker.Actions
{	
	[ActionCategory("DungeonPark/GameState")]
	[Tooltip("Init the visit game state.")]
	public class AutoAttackGameState : FsmStateAction {

        /// <summary>
        /// Upper bound for the speed toggle. OnNextClicked doubles the speed and wraps to 1 once it
        /// passes this value, so play alternates between 1x and 2x.
        /// </summary>
        private const int MAX_BATTLE_SPEED = 2;
        //GameObjects-----------------------------
        public GameObject troopLevelBox;
        public GameObject UnitLevelBoxPrefab;

        //Texts----------------------------------
        public tk2dUIItem homeButton;
        public tk2dTextMesh homeButtonText;
        public tk2dTextMesh battleText;
		public tk2dTextMesh timerText;
		public tk2dTextMesh barbarianTroopsLevelText;

		public tk2dSprite mapHouseIcon;
		public tk2dTextMesh mapNameLabel;
		public tk2dTextMesh mapHouseNameLabel;
		public tk2dTextMesh defenderTrophiesLabel;

		public tk2dUIItem likeButton;
		public tk2dTextMesh likes;
		
		public tk2dUIItem nextButton;
		public tk2dTextMesh nextButtonText;
		public tk2dSprite nextButtonIcon;
		public tk2dSprite nextButtonArrows;

		public GameObject[] ObjectsToHide;

		//Models-------------------------------------
		private UserModel userModel;
		private BattleModel battleModel;
		private MapModel mapModel;
		private PrefabModel prefabModel;
		private ConfigModel configModel;
		private UnitModel unitModel;

		//Timers---------------------------------
		private int timer;
		/// <summary>
		/// Accumulates frame time. Each full second drained from it ticks timer down by one through
		/// UpdateTimer.
		/// </summary>
		private float tickTimer;

		//Attacker's info
		private List<int> spawnableUnitIds;
		/// <summary>
		/// Remaining spawn count per unit id. spawnableUnitIds holds exactly the ids whose count is
		/// still above zero, so a random pick never lands on an exhausted type.
		/// </summary>
		private IDictionary<int, int> spawnableUnits;

		//Barbarians
		private Block currentSpawnBlock;
		/// <summary>
		/// Time since the last timed spawn and the random delay it must reach; OnUpdate resets both
		/// after each timed spawn.
		/// </summary>
		private float elapsedSpawnTime;
		private float nextSpawnTime;
		private int speed;

		public AutoAttackGameState() {
			 
		}

		public override void OnEnter () {
			battleModel = Singleton<DataManager>.Instance.Get<BattleModel> ();
			mapModel = Singleton<DataManager>.Instance.Get<MapModel> ();
            prefabModel = Singleton<DataManager>.Instance.Get<PrefabModel>();
			configModel = Singleton<DataManager>.Instance.Get<ConfigModel>();
			unitModel = Singleton<DataManager>.Instance.Get<UnitModel>();
			userModel = Singleton<DataManager>.Instance.Get<UserModel> ();

			battleModel.StartBattle ();

			//Top red box
			homeButton.OnClick += OnHomeButtonClick;
            homeButtonText.text = Language.Get("WF_GENERAL_BUTTON_79");
            // Sizes the text mesh to the whole localized string, whatever its length in the
            // current language.
            homeButtonText.maxChars = homeButtonText.text.Length;

			barbarianTroopsLevelText.text = string.Format(Language.Get("WF_COMBAT_UI_7"), battleModel.ChallengeLevel);
            barbarianTroopsLevelText.maxChars = barbarianTroopsLevelText.text.Length;

			battleText.text = Language.Get ("WF_COMBAT_UI_3");
			// Clears the per-second accumulator and shows the configured battle length as minutes
			// and seconds.
			SetTimer (configModel.GameConfig.BattleTime);

			// Removed again in OnExit; entering twice without an exit would attach these handlers
			// twice.
			battleModel.BattleFinished += BattleFinished;
			battleModel.BuildingDestroyed += BuildingDefensiveComponentDestroyed;

			AnalyticsManager.i.LogEventWithStrongHoldLevel (AnalyticsManagerEvents.BATTLE_Barbarians_Start);

			foreach (GameObject objectToHide in ObjectsToHide) {
				objectToHide.SetActive (false);
			}

            DungeonGame.HUDCamera.transform.position = Singleton<DataManager>.Instance.Get<ConfigModel>().AppConfig.hudCameraPosition;

			//Top right user info
			if (battleModel.TargetUserHouseId > 0) 
			{
				// Only a positive target house id is resolved to house data, and its id drives
				// both the icon sprite name and the flags. Any other id falls back to a generic
				// localized house name.
				HouseVO house = Singleton<DataManager>.Instance.Get<GameModel>().Get<HouseVO>(battleModel.TargetUserHouseId);
				mapHouseNameLabel.text = house.LocalizedName();
				mapHouseIcon.SetSprite ("house_" + house.id);

				// The Flags object is optional; when the scene has none, the flag update is
				// skipped.
				GameObject flags = GameObject.Find ("Flags");
				if (flags != null) 
				{
					flags.GetComponent<DG.View.Mediator.FlagsMediator> ().SetHouse (house.id);
				}
			} else {
				mapHouseNameLabel.text = Language.Get("WF_HOUSE_NAME_0");
			}
			
			
			mapNameLabel.text = battleModel.TargetUserName;
			mapHouseNameLabel.maxChars = mapHouseNameLabel.text.Length;

			defenderTrophiesLabel.text = userModel.Trophies.ToString();
			likes.text = userModel.Likes.ToString();
			likeButton.gameObject.SetActive(false);

			//---------------------------------------
			Block spawnBlock = mapModel.GetBlock(battleModel.BarbarianCoords.X, battleModel.BarbarianCoords.Y);

			// Sum of all positive unit counts, used to size the initial wave. Types with a zero or
			// negative count go into neither spawn collection.
			int totalSpawnCount = 0;

			//We set up our attacker units
			spawnableUnits = new Dictionary<int, int>();
            spawnableUnitIds = new List<int>();
            foreach (KeyValuePair<int,int> unit in battleModel.Units)
            {
				if(unit.Value > 0)
				{
					totalSpawnCount += unit.Value;
					spawnableUnitIds.Add(unit.Key);
					spawnableUnits.Add(unit.Key, unit.Value);
				}
            }

			InitUnitsLevel();

			//We spawn the first attacker units in
			int initialCount = Mathf.CeilToInt(totalSpawnCount * configModel.GameConfig.InitialBarbarianSpawnPercent);
			// initialCount is the configured fraction of all troops rounded up. For example, 20
			// troops at 0.25 gives 5, and a single troop at any positive fraction gives 1.
			int spawned = 0;

			// Each initial unit goes on its own random walkable block taken from the barbarian
			// spawn block. The counter only advances when SpawnRandomUnit reports true.
			while(spawned < initialCount) 
			{
				if(SpawnRandomUnit(spawnBlock.GetRandomWalkableBlock() as Block)) 
				{
					spawned++;
				}
			}

			// The battle always starts at normal speed. The next button becomes the speed toggle,
			// with its label moved down and its icon hidden.
			speed = 1;
			Time.timeScale = 1;
			nextButton.OnClick += OnNextClicked;
			nextButtonText.text = string.Format(Language.Get("WF_GENERAL_BUTTON_67"), speed);
			nextButtonText.transform.localPosition = new Vector3(nextButtonText.transform.localPosition.x, -15, nextButtonText.transform.localPosition.z);
			nextButtonIcon.gameObject.SetActive(false);
			nextButton.gameObject.SetActive(true);
			nextButtonArrows.gameObject.SetActive(true);

			// Null means no destroyed-building spawn point exists yet, so OnUpdate falls back to
			// the battle model's random entry flags.
			currentSpawnBlock = null;
			elapsedSpawnTime = 0;
			// The first timed spawn waits a random time between the configured minimum and maximum
			// spawn rates.
			nextSpawnTime = UnityEngine.Random.Range(configModel.GameConfig.BarbarianSpawnRateMin, configModel.GameConfig.BarbarianSpawnRateMax);

		}

		private void SetTimer(int time) {
			tickTimer = 0;
			timer = time;
			this.timerText.text = TimeFormat.SecondsToMinuteSeconds(timer);
		}

		/// <summary>
		/// Builds one row per unit type in battleModel.Units, including zero counts, sorted by the
		/// unit's order field. Rows are stacked 45 apart from y -25, so the third row sits at -115.
		/// </summary>
		private void InitUnitsLevel () {
			GameModel gameModel = Singleton<DataManager>.Instance.Get <GameModel> ();

			Dictionary<int, UnitVO> defenderUnits = new Dictionary<int, UnitVO> ();

			IDictionary<int, int> units = battleModel.Units;
			foreach (KeyValuePair<int,int> unit in units) {
				if (!defenderUnits.ContainsKey (unit.Key)) {
					defenderUnits.Add (unit.Key, gameModel.Get<UnitVO> (unit.Key));
				}
			}

			if (defenderUnits.Count > 0) {
				troopLevelBox.SetActive (true);
				int i = 0;

				List<UnitVO> unitslist = new List<UnitVO>(defenderUnits.Values);
				unitslist.Sort((UnitVO x, UnitVO y) =>{
					return x.order.CompareTo(y.order);
				});

				foreach (UnitVO unit in unitslist) {
					int level = battleModel.GetDefenderUnitLevel (unit.id);
					GameObject unitBox = GameObject.Instantiate(UnitLevelBoxPrefab.gameObject);
					unitBox.GetComponent <tk2dSprite> ().SetSprite (unit.IconName);
					// The label shows one more than the level GetDefenderUnitLevel returns, and
					// Count shows the raw troop count for that id.
					unitBox.transform.Find ("Label").GetComponent <tk2dTextMesh> ().text = string.Format(Language.Get("WF_PANEL_CONTENT_59"), level + 1);
					unitBox.transform.Find ("Count").GetComponent <tk2dTextMesh> ().text = "x"+units[unit.id];
					unitBox.transform.parent = troopLevelBox.transform;
					unitBox.transform.localPosition = new Vector3 (120, -25 + i * -45, -1);
					i++;
				}
			}
		}

		/// <summary>
		/// Picks a random remaining unit id and tries to spawn it on block. The count drops only
		/// when the spawn succeeds, and the id leaves the list once its count reaches zero. Returns
		/// false only when no ids remain; a picked id whose spawn fails still returns true.
		/// </summary>
		private bool SpawnRandomUnit(Block block)
        {
			if(spawnableUnitIds.Count > 0)
			{
	            // The integer overload excludes the upper bound, so the index always falls inside
	            // the list.
	            int randomIndex = UnityEngine.Random.Range(0, spawnableUnitIds.Count);
	            int unitId = spawnableUnitIds[randomIndex];

	            if (SpawnUnit(unitId, block))
	            {
	                spawnableUnits[unitId]--;
	            }

	            if (spawnableUnits[unitId] <= 0)
	            {
	                // RemoveAt reuses the index picked above, which still points at this id
	                // because the list has not changed in between.
	                spawnableUnitIds.RemoveAt(randomIndex);
	            }

				return true;
			}

			return false;
        }

		/// <summary>
		/// Takes an instance of the unit's prefab from the OffensiveUnits pool and initialises it
		/// as an attacker at the level GetDefenderUnitLevel gives. It registers the unit with
		/// unitModel and battleModel and plays a spawn effect at its x and y. When the pool returns
		/// null, nothing is spawned and the result is false.
		/// </summary>
		private bool SpawnUnit(int unitId, Block block)
		{
			GameObject unitPrefab = prefabModel.UnitPrefabs[unitId];
            GameObject unitObject = PoolManager.Get("OffensiveUnits").Spawn(unitPrefab);

			if (unitObject != null)
			{
                SoundManager.i.PlaySound(SoundManager.i.sfx_troop_spawn);

                UnitBehaviour unitBehaviour = unitObject.GetComponent<UnitBehaviour>();
                unitBehaviour.Init(UnitBehaviour.UnitBehaviourType.Attack, unitId, battleModel.GetDefenderUnitLevel(unitId), battleModel.AttackerUserId, block, true);
				unitModel.AddUnit(unitBehaviour);

                UnityEngine.Object resourceSpawnPoint = DungeonGameResources.Load(DungeonGameResources.ResourceType.SpawnPoints, "SpawnEffect");
                GameObject spawnObj = GameObject.Instantiate(resourceSpawnPoint) as GameObject;
                spawnObj.transform.localPosition = new Vector3(unitBehaviour.transform.position.x, unitBehaviour.transform.position.y, -1001f);

				Block mainBlock = mapModel.GetMainBlock(block.Coords.X, block.Coords.Y);

				// Only blocks turned into spawn points by BuildingDefensiveComponentDestroyed
				// carry a flag, which highlights as a unit appears there.
				if (block.Flag != null)
				{
					block.Flag.PlayHighlight();
				}
				battleModel.SpawnAttackerUnit(unitBehaviour, unitBehaviour.GetInstanceID(), block);
                return true;
			}

            return false;
		}

		/// <summary>
		/// For a non-military building: shakes the map and places a pooled spawn point at the
		/// building's position, offset on z by the configured sorting offset. It then marks every
		/// dependency block of the building's main block as a spawn point sharing that flag, and
		/// makes the main block the target of later timed spawns. The most recently destroyed
		/// building wins. A military building only triggers a shake with explicit arguments.
		/// </summary>
		private void BuildingDefensiveComponentDestroyed(object sender, ItemEventArgs e)
		{
			BuildingBehaviour buildingBehaviour = (BuildingBehaviour)e.Item;

			// If is not a militar building -> new spawn point
            if (buildingBehaviour.BuildingData.Category != BuildingCategory.Military)
			{
				DungeonGame.Instance.mapGestures.Shake();

                UnityEngine.Object resourceSpawnPoint = DungeonGameResources.Load(DungeonGameResources.ResourceType.SpawnPoints, "SpawnPoint");
                GameObject spawnObj = PoolManager.Get("SpawnPoints").Spawn(resourceSpawnPoint, buildingBehaviour.transform.position + new Vector3(0,0, - Singleton<DataManager>.Instance.Get<ConfigModel>().AppConfig.PositionZSortingOffset), Quaternion.identity);

				Block mainBlock = mapModel.Map.GetNode(buildingBehaviour.MapPositionComponent.NodeCoords.X, buildingBehaviour.MapPositionComponent.NodeCoords.Y) as Block;

				List<Block> destroyedBuildingBlocks = new List<Block>(mainBlock.Dependencies);
				for (int i = 0, l = destroyedBuildingBlocks.Count; i < l; i++)
				{
					destroyedBuildingBlocks[i].IsSpawnPoint = true;
					destroyedBuildingBlocks[i].Flag = spawnObj.GetComponent<SpawnFlagBehaviour>();
				}

				currentSpawnBlock = mainBlock;
			}else{
				DungeonGame.Instance.mapGestures.Shake(40f, 0.6f);
			}
		}

		/// <summary>
		/// The home button ends the attack by destroying the first stronghold's defensive component
		/// rather than changing state directly. This needs a Stronghold entry with at least one
		/// block, or the lookup throws.
		/// </summary>
		private void OnHomeButtonClick()
		{
			IList<Block> strongholds = mapModel.BuildingsByCategory[BuildingCategory.Stronghold];
			strongholds[0].Building.DefensiveComponent.Destroy();
		}

		private void BattleFinished(object sender, EventArgs e)
		{
            OnBattleFinished();
		}
		
		private void OnBattleFinished()
		{
			DungeonGame.FSM.SendEvent("OnBattleFinish");
		}

		/// <summary>
		/// Speed goes 1 to 2, then 4 exceeds MAX_BATTLE_SPEED and wraps to 1. Time.timeScale
		/// follows, so spawn delays and the battle clock, both driven by Time.deltaTime, speed up
		/// with it.
		/// </summary>
		private void OnNextClicked()
		{
			speed *= 2;
			if(speed > MAX_BATTLE_SPEED) {
				speed = 1;
			}

			nextButtonText.text = string.Format(Language.Get("WF_GENERAL_BUTTON_67"), speed);
			Time.timeScale = speed;
		}

		public override void OnUpdate()
		{
			// Timed spawns stop once every unit type is exhausted, while the clock below keeps
			// running.
			if(spawnableUnitIds.Count > 0)
			{
				elapsedSpawnTime += Time.deltaTime;

				if(elapsedSpawnTime >= nextSpawnTime)
				{
					SpawnRandomUnit(currentSpawnBlock == null ? battleModel.GetRandomEnterSpawnFlag() : currentSpawnBlock);
					elapsedSpawnTime = 0;
					nextSpawnTime = UnityEngine.Random.Range(configModel.GameConfig.BarbarianSpawnRateMin, configModel.GameConfig.BarbarianSpawnRateMax);
				}
			}

            tickTimer += Time.deltaTime;
            if (tickTimer >= 1) {
                // Subtracting one second instead of zeroing keeps the fractional remainder, so
                // ticks stay aligned with elapsed game time. At most one tick happens per frame.
                tickTimer--;
                UpdateTimer ();
            }
		}

		/// <summary>
		/// Counts down while timer is non-negative, and the text turns red from 10 down. On
		/// reaching zero, the model is told time ran out and the FSM receives OnBattleFinish, the
		/// same path a BattleFinished event takes.
		/// </summary>
		private void UpdateTimer() {

			if (timer >= 0) {
				timer--;
				this.timerText.text = TimeFormat.SecondsToMinuteSeconds(timer);
				if(timer < 11){
					this.timerText.color = Color.red;
				}else{
					this.timerText.color = Color.white;
				}
				if (timer == 0) {
					battleModel.AutoAttackTimeUp ();
                    OnBattleFinished();
				}
			}
		}
		
		public override void OnExit()
		{
			homeButton.OnClick -= OnHomeButtonClick;

			battleModel.BattleFinished -= BattleFinished;
			battleModel.BuildingDestroyed -= BuildingDefensiveComponentDestroyed;

			nextButton.OnClick -= OnNextClicked;
		}
	}
}
