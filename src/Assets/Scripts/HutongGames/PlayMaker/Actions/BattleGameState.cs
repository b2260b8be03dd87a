/*
 * Runs the battle screen as a PlayMaker state action. OnEnter reads the models from DataManager,
 * subscribes to model and button events, builds the attacker unit buttons and the defender troop
 * summary, and sets up the HUD for PVP, PVE or Replay. The state moves from Scout to Play to Stop.
 * Scouting ends on the first valid tap on a spawn point or when the scout countdown reaches zero;
 * a win or loss event sets Stop. Units enter through SpawnUnit, which draws from the
 * "OffensiveUnits" pool and registers each unit with the unit and battle models. While the user's
 * TutorialSteps is non-empty, a scripted tutorial path changes the camera, the hint arrow, unit
 * stats and the time scale. OnExit detaches the handlers that OnEnter attached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenrorel.Core;
using PridaTor.Utils.Pooling;
using DG.Core;
using DG;
using DG.VO;
using DG.Model;
using DG.View.Mediator;
using DG.Gameplay;
using DG.Input;
using DG.Utils;
using DG.Stats;
using DG.Data;
using DG.Commands.Net;
using DG.UI;
using HutongGames.PlayMaker;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using DG.UI.Panels.Components;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Registers the action with PlayMaker. The action drives the FSM only through the
	/// "OnBattleRetreat" and "OnBattleFinish" events it sends to DungeonGame.FSM.
	/// </summary>
	[ActionCategory("DungeonPark/GameState")]
	[Tooltip("Init the battle game state.")]
	public class BattleGameState : FsmStateAction
	{
		// 1x-2x speed
		private const int MAX_BATTLE_SPEED = 2;
		
		/// <summary>
		/// Parent for the defender troop boxes. It is shown only when the enemy has at least one
		/// unit that is neither a dragon nor a worker.
		/// </summary>
		public GameObject troopLevelBox;
		
		/// <summary>
		/// Instantiated once for each distinct defender unit type and stacked under troopLevelBox.
		/// </summary>
		public GameObject UnitLevelBoxPrefab;
		/// <summary>
		/// Used for non-dragon unit buttons. Dragon buttons load their own prefab from Resources
		/// instead.
		/// </summary>
		public UnitButtonBehaviour unitButtonPrefab;
		/// <summary>
		/// Non-dragon buttons are laid out rightward from here, 120 units apart.
		/// </summary>
		public Transform unitButtonHolder;
		/// <summary>
		/// Dragon buttons are laid out leftward from here, 120 units apart.
		/// </summary>
		public Transform unitButtonHolderRight;
		public tk2dUIItem retreatButton;
		/// <summary>
		/// Marks the selected unit button. Only its x position is moved to match the button.
		/// </summary>
		public GameObject selectedBorder;
		public tk2dTextMesh battleText;
		/// <summary>
		/// Shows the countdown. It turns yellow or red near the end (see UpdateTimer).
		/// </summary>
		public tk2dTextMesh battleTimer;
		public tk2dSprite mapHouseIcon;
		public tk2dTextMesh mapNameLabel;
		public tk2dTextMesh mapHouseNameLabel;
		public tk2dTextMesh goldLootLabel;
		public tk2dTextMesh foodLootLabel;
		public tk2dTextMesh manaLootLabel;
		public tk2dTextMesh trophyLootLabel;
		public GameObject trophyLootIcon;
		/// <summary>
		/// Has two roles. While scouting it finds a new PVP opponent; while playing it toggles the
		/// battle speed.
		/// </summary>
		public tk2dUIItem nextButton;
		public tk2dTextMesh nextButtonText;
		public tk2dSprite nextButtonIcon;
		public tk2dSprite nextButtonArrows;
		public tk2dTextMesh retreatLabel;
		public tk2dTextMesh priceLabel;
		public tk2dTextMesh battleTipsLabel;
		/// <summary>
		/// Hidden once the battle is won or lost.
		/// </summary>
		public GameObject hud;
		public GameObject defenderTrophies;
		public tk2dTextMesh defenderTrophiesLabel;
		public tk2dTextMesh pveTextLabel;
		/// <summary>
		/// Stays unsubscribed if the target is already liked; DisableFriendButton greys it out
		/// instead.
		/// </summary>
		public tk2dUIItem likeButton;
		public tk2dTextMesh likes;
		public tk2dSprite likeButtonSprite;
		
		private UserModel userModel;
		private BattleModel battleModel;
		private MapModel mapModel;
		private PrefabModel prefabModel;
		private ConfigModel configModel;
		private UnitModel unitModel;
		
		/// <summary>
		/// Scout until the battle starts, Play while units can be spawned, and Stop after a win or
		/// loss. OnUpdate ticks only in Scout and Play.
		/// </summary>
		private BattleState state = BattleState.Scout;
		/// <summary>
		/// Whole seconds left in the current phase, decremented once per accumulated second of game
		/// time.
		/// </summary>
		private int timer;
		private float replayTimer;
		/// <summary>
		/// Collects Time.deltaTime until it reaches one second. It keeps the fraction left over so
		/// ticks do not drift.
		/// </summary>
		private float tickTimer;
		
		private int unitsCount;
		/// <summary>
		/// Unit id that the next map tap will spawn.
		/// </summary>
		private int selectedUnitId;
		/// <summary>
		/// Either 1 or 2. It is copied into Time.timeScale.
		/// </summary>
		private int speed;
		
		/// <summary>
		/// Built only for PVP and PVE, keyed by unit id. It is used to update counts, disable
		/// buttons and flash the selected one.
		/// </summary>
		private Dictionary<int, tk2dUIItem> unitButtons;
		private List<UnitBehaviour> spawnedUnits;
		/// <summary>
		/// Hint arrow created only on the tutorial path.
		/// </summary>
		private GameObject GameArrow;
		/// <summary>
		/// Kept so the purchase handler can be detached after a click or on exit.
		/// </summary>
		private GemsPopupContentBehaviour buyResourcesContent = null;
		
		/// <summary>
		/// Units the player can still place this battle, by unit id. A successful player spawn
		/// lowers the count by one.
		/// </summary>
		private Dictionary<int, int> availableUnits;
		
		/// <summary>
		/// Static and reset in every OnEnter. It is incremented on every spawn tap and passed to
		/// the battle model as the unit's unique id.
		/// </summary>
		private static int currentUnitUniqId = 0;
		
		/// <summary>
		/// The tutorial archer. Its damage is later tweened and the unit is deactivated.
		/// </summary>
		private UnitBehaviour archerTutorial;
		/// <summary>
		/// Counts tutorial spawns of unit id 1. The second spawn ends that hint.
		/// </summary>
		private int numberOfSwordman = 0;
		/// <summary>
		/// Ensures the second tutorial slide is triggered by only one destroyed defensive building.
		/// </summary>
		private bool secondSlideShown = false;
		
		public enum BattleState
		{
			Scout,
			Play,
			Stop
		}	
		
		/// <summary>
		/// Model references must be resolved first, because every later step reads them. Event
		/// wiring happens before the timer and the UI setup, and a replay is started last, after
		/// all HUD state is prepared.
		/// </summary>
		public override void OnEnter()
		{
			battleModel = DataManager.Instance.Get<BattleModel>();
			mapModel = DataManager.Instance.Get<MapModel>();
			prefabModel = DataManager.Instance.Get<PrefabModel>();
			configModel = DataManager.Instance.Get<ConfigModel>();
			unitModel = DataManager.Instance.Get<UnitModel>();
			userModel = DataManager.Instance.Get<UserModel>();
			
			spawnedUnits = new List<UnitBehaviour>();
			
			currentUnitUniqId = 0;
			
			// The scout cost array is indexed by the player's stronghold level.
			priceLabel.text = DG.Utils.Utils.FormatPrice(configModel.GameConfig.BattleScoutCosts[userModel.StrongholdLevel]);
			
			// Analytics
			if (battleModel.Type == BattleModel.BattleType.PVP) {
				DG.Stats.AnalyticsManager.i.LogScoutBattleEvent(battleModel.TargetUserId, battleModel.LootableResources, userModel.Trophies, battleModel.BattleResult.DefenderTrophies);
			}
			
			// During the tutorial the player cannot retreat, and map constraints are ignored so
			// scripted camera moves can go anywhere.
			if (DataManager.Instance.Get<UserModel>().TutorialSteps.Count > 0)
			{
				retreatButton.gameObject.SetActive(false);
				DungeonGame.Instance.mapGestures.ignoreconstraints = true;
			}
			
			DungeonGame.Instance.mapGestures.HandleEvents = true;
			DungeonGame.HUDCamera.transform.position = DataManager.Instance.Get<ConfigModel>().AppConfig.hudCameraPosition;
			state = BattleState.Scout;
			
			battleModel.Win += BattleWin;
			battleModel.Loose += BattleLoose;
			battleModel.BattleFinished += BattleFinished;
			battleModel.BuildingDestroyed += BuildingDefensiveComponentDestroyed;
			retreatButton.OnClick += BattleRetreat;
			
			battleText.text = Language.Get("WF_COMBAT_UI_2");
			SetTimer(configModel.GameConfig.BattleScoutTime);
			
			// Only the interactive types take map taps and get unit buttons. A replay spawns its
			// units through BattleReplayUnitSpawned instead.
			switch (battleModel.Type)
			{
				case BattleModel.BattleType.PVP:
				case BattleModel.BattleType.PVE:
					DungeonGame.Instance.mapGestures.Clicked += MapGesturesClick;
					InitUnitsButtons();
					InitUnitsLevel();
					break;
			}
			
			// Resets the speed so every battle starts at 1x, whatever time scale the previous
			// screen or the tutorial left behind.
			speed = 1;
			Time.timeScale = 1;
			
			switch (battleModel.Type)
			{
				case BattleModel.BattleType.PVP:
					InitHouseInfos();
					
					mapNameLabel.text = battleModel.TargetUserName;
					// Sets the character limit to the current text length so the whole house name
					// is rendered.
					mapHouseNameLabel.maxChars = mapHouseNameLabel.text.Length;
					
					defenderTrophiesLabel.text = battleModel.BattleResult.DefenderTrophies.ToString();
					trophyLootLabel.text = "1";
					pveTextLabel.gameObject.SetActive(false);
					
					selectedBorder.gameObject.SetActive(true);
					break;
				
				case BattleModel.BattleType.Replay:
					InitHouseInfos();
					
					mapNameLabel.text = battleModel.TargetUserName;
					mapHouseNameLabel.maxChars = mapHouseNameLabel.text.Length;
					
					defenderTrophiesLabel.text = battleModel.BattleResult.DefenderTrophies.ToString();
					trophyLootLabel.text = "1";
					pveTextLabel.gameObject.SetActive(false);
					nextButton.gameObject.SetActive(false);
					retreatLabel.text = Language.Get("WF_GENERAL_BUTTON_32");
					
					selectedBorder.gameObject.SetActive(false);
					break;
				
				case BattleModel.BattleType.PVE:
					if (DataManager.Instance.Get<UserModel>().TutorialSteps.Count > 0)
					{
						mapNameLabel.text = Language.Get("WF_GENERAL_UI_17");
					}
					else
					{
						mapNameLabel.text = battleModel.TargetUserName;
					}
					mapHouseNameLabel.text = Language.Get("WF_HOUSE_NAME_25");
					
					// The PVE title is a localization key built from the target id, for example
					// "WF_PVE_TITLE_" followed by 3 when the target id is 3.
					pveTextLabel.text = Language.Get("WF_PVE_TITLE_" + battleModel.TargetUserId);
					pveTextLabel.maxChars = pveTextLabel.text.Length;
					
					mapHouseIcon.SetSprite("house_barbarians");
					mapHouseIcon.scale = new Vector3(1f, 1f, 1f);
					
					GameObject flags = GameObject.Find("Flags");
					// The flags object may be absent from the scene, so it is looked up by name
					// and checked for null.
					if (flags != null) flags.GetComponent<FlagsMediator>()
						.SetHouse(0);
					
					likeButton.gameObject.SetActive(false);
					defenderTrophies.SetActive(false);
					nextButton.gameObject.SetActive(false);
					trophyLootIcon.SetActive(false);
					
					selectedBorder.gameObject.SetActive(true);
					break;
			}
			
			// Init the lootable resources.
			if (battleModel.LootableResources.Length == 4)
			{
				// Only indices 1 to 3 are shown, as gold, food and mana. Any array length other
				// than 4 shows zeros.
				goldLootLabel.text = DG.Utils.Utils.FormatPrice(battleModel.LootableResources[1]);
				foodLootLabel.text = DG.Utils.Utils.FormatPrice(battleModel.LootableResources[2]);
				manaLootLabel.text = DG.Utils.Utils.FormatPrice(battleModel.LootableResources[3]);
			}
			else
			{
				goldLootLabel.text = "0";
				foodLootLabel.text = "0";
				manaLootLabel.text = "0";
			}
			
			nextButton.OnClick += OnNextClicked;
			battleModel.LootedResourcesUpdate += OnLootedResourcesUpdate;
			
			// If the target is already liked, the button is greyed out and its click handler is
			// never attached, so OnLikeClicked cannot fire twice.
			likes.text = battleModel.TargetUserLikes.ToString();
			if (battleModel.TargetUserIsLiked)
			{
				DisableFriendButton();
			}
			else
			{
				likeButton.OnClick += OnLikeClicked;
			}
			
			// Tutorial
			if (DataManager.Instance.Get<UserModel>().TutorialSteps.Count > 0)
			{
				// Map input stays off until the arrow's first tween finishes; OnShowArrowComplete
				// turns it back on.
				DungeonGame.Instance.mapGestures.HandleEvents = false;
				DungeonGame.Instance.mapGestures.FlyTo(new Vector3(-2470, -1200, 0), 1);
				DungeonGame.Instance.mapGestures.SetZoom(2.5f, 0.15f);
				
				GameArrow = (GameObject)MonoBehaviour.Instantiate(DungeonGameResources.Load(DungeonGameResources.ResourceType.Paths, "GameArrow"));
				GameArrow.name = "GameHintArrow";
				GameArrow.transform.position = new Vector3(-2305, -650, -999);
				
				// The tween targets the arrow's own position, so it only delays
				// OnShowArrowComplete by 0.7 seconds.
				TweenParms parms = new TweenParms();
				parms.Prop("position", GameArrow.transform.position);
				parms.OnComplete(OnShowArrowComplete);
				
				HOTween.To(GameArrow.transform, 0.7F, parms);
				
				battleTimer.gameObject.SetActive(false);
				battleText.gameObject.SetActive(false);
				nextButton.gameObject.SetActive(false);
				
				DungeonGame.Instance.mapGestures.Lock();
			}
			
			switch (battleModel.Type)
			{
				// A replay skips scouting and enters Play at once.
				case BattleModel.BattleType.Replay:
					battleModel.BattleReplayUnitSpawned += OnBattleReplayUnitSpawned;
					StartBattle();
					break;
				case BattleModel.BattleType.PVP:
					break;
				case BattleModel.BattleType.PVE:
					break;
			}
		}
		
		/// <summary>
		/// Replays place each recorded unit on the block the model reports, with the unique id it
		/// recorded.
		/// </summary>
		private void OnBattleReplayUnitSpawned(object sender, UnitSpawnEventArgs e)
		{
			SpawnUnit(e.UnitId, e.UniqUnitId, mapModel.GetBlock(e.SpawnCoords.X, e.SpawnCoords.Y));
		}
		
		private void OnBattleReplayRetreat(object sender, EventArgs e)
		{
			DungeonGame.FSM.SendEvent("OnBattleRetreat");
		}
		
		/// <summary>
		/// A positive house id takes the name, icon and flag from that house's data. Otherwise the
		/// default house name is shown and the flags get id 9.
		/// </summary>
		private void InitHouseInfos()
		{
			if (battleModel.TargetUserHouseId > 0)
			{
				DG.VO.HouseVO vo = DataManager.Instance.Get<GameModel>().Get<HouseVO>(battleModel.TargetUserHouseId);
				mapHouseNameLabel.text = vo.LocalizedName();
				mapHouseIcon.SetSprite("house_" + vo.id);
				
				GameObject flags = GameObject.Find("Flags");
				if (flags != null) flags.GetComponent<FlagsMediator>()
					.SetHouse(vo.id);
			}
			else
			{
				mapHouseNameLabel.text = Language.Get("WF_HOUSE_NAME_0");
				
				GameObject flags = GameObject.Find("Flags");
				if (flags != null) flags.GetComponent<FlagsMediator>()
					.SetHouse(9);
			}
		}
		
		/// <summary>
		/// Groups the units that GetEnemyUnits returns for the attacker id, leaving out dragons and
		/// workers, and builds one box per unit type. For example, three entries of id 5 and one of
		/// id 7 give two boxes, "x3" and "x1", sorted by the order field.
		/// </summary>
		private void InitUnitsLevel()
		{
			var enemyUnits = unitModel.GetEnemyUnits(battleModel.AttackerUserId);
			var uniqUnits = new Dictionary<int, UnitVO>();
			var unitCount = new Dictionary<int, int>();
			foreach (var unit in enemyUnits)
			{
				if (unit.UnitData.Category != (int)UnitCategory.Dragon && unit.UnitData.Category != (int)UnitCategory.Worker)
				{
					if (!uniqUnits.ContainsKey(unit.UnitData.id))
					{
						uniqUnits.Add(unit.UnitData.id, unit.UnitData);
						unitCount.Add(unit.UnitData.id, 1);
					}
					else
					{
						unitCount[unit.UnitData.id]++;
					}
				}
			}

			if (uniqUnits.Count > 0)
			{

				troopLevelBox.SetActive(true);

				int i = 0;
				List<UnitVO> units = new List<UnitVO>(uniqUnits.Values);
				units.Sort((UnitVO x, UnitVO y) => { return x.order.CompareTo(y.order); });
				foreach (var unit in units)
				{
					int level = battleModel.GetDefenderUnitLevel(unit.id);
					var unitBox = UnityEngine.Object.Instantiate(UnitLevelBoxPrefab.gameObject);
					unitBox.GetComponent<tk2dSprite>().SetSprite(unit.IconName);
					// Levels are stored zero-based, so the label shows level + 1.
					unitBox.transform.Find("Label").GetComponent<tk2dTextMesh>().text = string.Format(Language.Get("WF_PANEL_CONTENT_59"), (level + 1));
					unitBox.transform.Find("Count").GetComponent<tk2dTextMesh>().text = "x" + unitCount[unit.id];
					unitBox.transform.parent = troopLevelBox.transform;
					// Each box sits 45 units below the previous one: y is -25, then -70, then
					// -115.
					unitBox.transform.localPosition = new Vector3(120, -25 + (i * -45), -1);
					i++;
				}
			}
		}
		
		/// <summary>
		/// Runs when the first arrow tween finishes. It restores map input, shows the first
		/// tutorial text and starts an endless yoyo bob 40 units upward.
		/// </summary>
		private void OnShowArrowComplete(TweenEvent p_callbackData)
		{
			DungeonGame.Instance.mapGestures.HandleEvents = true;
			
			GameObject girlRes = (GameObject)MonoBehaviour.Instantiate(Resources.Load("Prefabs/Popups/GirlInfoPanel"));
			girlRes.transform.position = new Vector3(-10000, 0, -40);
					
			girlRes.GetComponent<GirlInfoPanelBehaviour>().Init(Language.Get("WF_SLIDE_CONTENT_20"), 0, true);
			
			TweenParms parms = new TweenParms();
			parms.Prop("position", GameArrow.transform.position + new Vector3(0, 40, 0));
			
			parms.Ease(EaseType.EaseInSine);
			parms.Loops(-1, LoopType.Yoyo);
			
			HOTween.To(GameArrow.transform, 0.7F, parms);
			
			AnalyticsManager.i.LogEvent(AnalyticsManagerEvents.TUTO_FirstTextCompleted);
		}
		
		private void DisableFriendButton()
		{
			likeButton.enabled = false;
			likeButtonSprite.color = new Color(0, 0.87F, 0.58F, 0.49F);
		}
		
		/// <summary>
		/// Sends the like command, then updates the cached count and flag locally without waiting
		/// for a reply. DisableFriendButton then blocks further likes.
		/// </summary>
		private void OnLikeClicked()
		{
			AnalyticsManager.i.LogLike("Battle", battleModel.TargetUserLikes);
			
			LikeAUserCommand command = new LikeAUserCommand(battleModel.TargetUserId);
			command.Execute();
			
			battleModel.TargetUserLikes++;
			battleModel.TargetUserIsLiked = true;
			
			likes.text = battleModel.TargetUserLikes.ToString();
			DisableFriendButton();
		}
		
		/// <summary>
		/// Shows what is still lootable, as offered minus already looted. For example, 1000 gold
		/// offered with 250 looted shows 750.
		/// </summary>
		private void OnLootedResourcesUpdate(object sender, EventArgs e)
		{
			goldLootLabel.text = DG.Utils.Utils.FormatPrice(battleModel.LootableResources[1] - battleModel.BattleResult.AttackerLootedResources[1]);
			foodLootLabel.text = DG.Utils.Utils.FormatPrice(battleModel.LootableResources[2] - battleModel.BattleResult.AttackerLootedResources[2]);
			manaLootLabel.text = DG.Utils.Utils.FormatPrice(battleModel.LootableResources[3] - battleModel.BattleResult.AttackerLootedResources[3]);
		}
		
		/// <summary>
		/// In a replay, the model's coroutines are stopped and the battle finishes. Otherwise,
		/// retreating while scouting ends the battle on the server and returns to management, while
		/// retreating in Play hands off to the FSM. In Stop nothing happens.
		/// </summary>
		private void BattleRetreat()
		{
			switch (battleModel.Type)
			{
				case BattleModel.BattleType.Replay:
					battleModel.StopAllCoroutines();
					DungeonGame.FSM.SendEvent("OnBattleFinish");
					break;
				default:
					switch (state)
					{
						case BattleState.Scout:
							EndBattleCommand command = new EndBattleCommand(battleModel.BattleResult.BattleId, battleModel.BattleResult);
							command.Execute();
							GameManager.Instance.LoadManagement();
							break;
						case BattleState.Play:
							DungeonGame.FSM.SendEvent("OnBattleRetreat");
							break;
					}
					break;
			}
		}
		
		/// <summary>
		/// While scouting, the button works only for PVP. It charges the scout cost in gold (index
		/// 1) or opens a purchase popup. In Play, the speed doubles and wraps around: 1 becomes 2,
		/// and 2 becomes 4, which is above the maximum, so it resets to 1.
		/// </summary>
		private void OnNextClicked()
		{
			switch (state)
			{
				case BattleState.Scout:
					if (battleModel.Type == BattleModel.BattleType.PVP)
					{
						int[] defaultCosts = configModel.GameConfig.BattleScoutCosts;
						int[] cost = new int[] { 0, defaultCosts[userModel.StrongholdLevel], 0, 0 };
						Debug.Log(userModel.GetResource(Resource.Gold));
						// A result of 1 from HasEnoughResources is treated as affordable. Any
						// other value opens the purchase popup.
						if (userModel.HasEnoughResources(cost) == 1)
						{
							battleModel.ResetModel();
							GameManager.Instance.LoadBattle();
						}
						else
						{
							buyResourcesContent = PopupHelper.DisplayBuyResourcesPopup(cost, "BattleNext");
							buyResourcesContent.OnClick += BuyResourcesPopupClicked;
						}
					}
					break;
					
				case BattleState.Play:
					speed *= 2;
					if (speed > MAX_BATTLE_SPEED) {
						speed = 1;
					}
					nextButtonText.text = string.Format(Language.Get("WF_GENERAL_BUTTON_67"), speed);
					Time.timeScale = speed;
					break;
			}
		}
		
		/// <summary>
		/// Detaches the handler before the battle reloads, so the popup cannot start a second
		/// reload. The byPass flag is set on the model just before LoadBattle.
		/// </summary>
		private void BuyResourcesPopupClicked()
		{
			buyResourcesContent.OnClick -= BuyResourcesPopupClicked;
			buyResourcesContent = null;
			
			battleModel.ResetModel();
			battleModel.byPass = 1;
			GameManager.Instance.LoadBattle();
		}
		
		/// <summary>
		/// Does anything only while scouting, so the repeated calls from map taps and the timer are
		/// harmless. The state becomes Play at the very end, after sounds, analytics, the model
		/// start, the button relabel and the timer reset.
		/// </summary>
		private void StartBattle()
		{
			if (state == BattleState.Scout)
			{
				SoundManager.i.PlaySound(SoundManager.i.sfx_horn);
				SoundManager.i.PlayMusic(SoundManager.i.music_battle);
				
				switch (battleModel.Type)
				{
					case BattleModel.BattleType.PVP:
						AnalyticsManager.i.LogPVPStart(battleModel.LootableResources);
						break;
					case BattleModel.BattleType.PVE:
						AnalyticsManager.i.LogPVE(AnalyticsManagerEvents.BATTLE_PvE_Start, battleModel.MapId);
						break;
				}
				
				battleModel.StartBattle();
				
				nextButtonText.text = string.Format(Language.Get("WF_GENERAL_BUTTON_67"), speed);

				nextButtonText.transform.localPosition = new Vector3(nextButtonText.transform.localPosition.x, -15, nextButtonText.transform.localPosition.z);
				nextButtonIcon.gameObject.SetActive(false);
				nextButtonArrows.gameObject.SetActive(true);
				
				switch (battleModel.Type)
				{
					case BattleModel.BattleType.PVP:
					case BattleModel.BattleType.PVE:
						retreatLabel.text = Language.Get("WF_GENERAL_BUTTON_9");
						retreatLabel.maxChars = retreatLabel.text.Length;
						break;
				}
				battleText.text = Language.Get("WF_COMBAT_UI_3");
				
				if (DataManager.Instance.Get<UserModel>().TutorialSteps.Count > 0)
				{
					// The tutorial gets 3600 seconds instead of the configured battle time, and
					// its next button stays hidden.
					SetTimer(3600);
				}
				else
				{
					SetTimer(configModel.GameConfig.BattleTime);
					nextButton.gameObject.SetActive(true);
				}
				
				state = BattleState.Play;
			}
		}
		
		/// <summary>
		/// Clears tickTimer so the first decrement comes a full second after the new time is set.
		/// </summary>
		private void SetTimer(int time)
		{
			tickTimer = 0;
			timer = time;
			battleTimer.text = TimeFormat.SecondsToMinuteSeconds(timer);
		}
		
		/// <summary>
		/// Creates a button for each unit the battle model lists with a count above zero.
		/// selectedUnitId follows each unit until the first ground button exists, which leaves it
		/// on the first ground unit. Outside the tutorial, the first entry the enumerator yields is
		/// then clicked, which sets the selection and the border.
		/// </summary>
		private void InitUnitsButtons()
		{
			availableUnits = new Dictionary<int, int>();
			unitButtons = new Dictionary<int, tk2dUIItem>();
			
			IDictionary<int, IItemVO> units = DataManager.Instance.Get<GameModel>().Get<UnitVO>();
			unitsCount = units.Count;
			
			var allUnits = DataManager.Instance.Get<BattleModel>().Units;
			
			int groundCount = 0; // for ground units
			int flyingCount = 0; // for flying units
			foreach (KeyValuePair<int, int> unit in allUnits)
			{
				if (unit.Value > 0)
				{
					availableUnits.Add(unit.Key, unit.Value);
					
					if (groundCount == 0)
					{
						selectedUnitId = unit.Key;
					}
					
					var unitVO = DataManager.Instance.Get<GameModel>().Get<UnitVO>(unit.Key);
					UnitButtonBehaviour button;
					if (unitVO.Category == (int)UnitCategory.Dragon)
					{
						button = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/BattleMenu/DragonButton"))).GetComponent<UnitButtonBehaviour>();
						button.transform.parent = unitButtonHolderRight;
						button.transform.localPosition = new Vector3(flyingCount * -120, 0, -1);
						button.unitIcon.color = new Color(unitVO.eggColor[0] / 255, unitVO.eggColor[1] / 255, unitVO.eggColor[2] / 255);
						flyingCount++;
					}
					else
					{
						button = UnityEngine.Object.Instantiate(unitButtonPrefab.gameObject).GetComponent<UnitButtonBehaviour>();
						button.transform.parent = unitButtonHolder;
						button.transform.localPosition = new Vector3(groundCount * 120, 0, -1);
						button.unitIcon.SetSprite(unitVO.IconName);
						groundCount++;
					}
					button.countLabel.text = "x" + unit.Value;
					button.levelLabel.text = string.Format(Language.Get("WF_PANEL_CONTENT_59"), battleModel.GetAttackerUnitLevel(unitVO.id) + 1);
					
					// In the tutorial the button for unit 1 is disabled, and the selection and
					// border are forced onto unit 2.
					if (DataManager.Instance.Get<UserModel>().TutorialSteps.Count > 0)
					{
						if (unit.Key == 1) // Swordman
						{
							button.GetComponent<tk2dUIItem>().enabled = false;
						}
						else
						{
							selectedUnitId = 2;
							selectedBorder.transform.position = new Vector3(button.transform.position.x, selectedBorder.transform.position.y, selectedBorder.transform.position.z);
						}
					}
					
					// Stores the unit id on the button so UnitButtonOnClick can read it back.
					button.GetComponent<DGBehaviour>().objectId = unit.Key;
					button.GetComponent<tk2dUIItem>().OnClickUIItem += UnitButtonOnClick;
					unitButtons.Add(unit.Key, button.GetComponent<tk2dUIItem>());
				}
			}
			
			if (DataManager.Instance.Get<UserModel>().TutorialSteps.Count == 0)
			{
				if (unitButtons.Count > 0)
				{
					var e = unitButtons.GetEnumerator();
					e.MoveNext();
					UnitButtonOnClick(e.Current.Value);
				}
			}
		}

		/// <summary>
		/// Ignores clicks on units that have none left, so the selection never lands on an empty
		/// stock.
		/// </summary>
		private void UnitButtonOnClick(tk2dUIItem uiItem)
		{
			int unitId = uiItem.GetComponent<DGBehaviour>().objectId;
			if (availableUnits[unitId] > 0)
			{
				selectedUnitId = unitId;
				selectedBorder.transform.position = new Vector3(uiItem.transform.position.x, selectedBorder.transform.position.y, selectedBorder.transform.position.z);
			}
		}
		
		/// <summary>
		/// Computes the battle model's count for the unit minus the pool's live instances of its
		/// prefab. For example, 10 owned with 4 spawned gives 6. A unit missing from Units counts
		/// as 0.
		/// </summary>
		private int GetAvailableUnitsCount(int unitId)
		{
			ObjectsPool pool = PoolManager.Get("OffensiveUnits");
			
			GameObject prefab = prefabModel.UnitPrefabs[unitId];
			int spawnedAmount = pool.SpawnedAmount(prefab);
			
			int count = 0;
			if (DataManager.Instance.Get<BattleModel>().Units.ContainsKey(unitId))
			{
				count = DataManager.Instance.Get<BattleModel>().Units[unitId];
			}
			
			return count - spawnedAmount;
		}
		
		/// <summary>
		/// A tap on a block that is not a spawn point also checks the blocks at +0 and +1 in x and
		/// y, so a 2x2 area counts. The first spawn point found is used. The first valid tap also
		/// starts the battle before the spawn.
		/// </summary>
		private void MapGesturesClick(object sender, MapEventArgs e)
		{
			Block block = mapModel.GetMainBlock(e.Block.X, e.Block.Y);
			
			// Allow spawn on buidings 2x2
			if (block != null && !block.IsSpawnPoint)
			{
				for (int x = 0; x <= 1; x++)
				{
					for (int y = 0; y <= 1; y++)
					{
						block = mapModel.GetMainBlock(e.Block.X + x, e.Block.Y + y);
						if (block != null && block.IsSpawnPoint)
						{
							break;
						}
					}
					if (block != null && block.IsSpawnPoint)
					{
						break;
					}
				}
			}
			
			if (block != null && block.IsSpawnPoint)
			{
				if (state == BattleState.Scout)
				{
					StartBattle();
				}
				
				// The unique id advances on every attempt, even when the spawn fails.
				if (SpawnUnit(selectedUnitId, currentUnitUniqId++, block))
				{
					availableUnits[selectedUnitId]--;
					int newCount = availableUnits[selectedUnitId];
					unitButtons[selectedUnitId].GetComponent<UnitButtonBehaviour>().countLabel.text = "x" + newCount;
					if (newCount == 0)
					{
						// Greys out the button once its count reaches zero.
						unitButtons[selectedUnitId].GetComponent<UnitButtonBehaviour>().Disable();
					}
				}
				
				return;
			}
		}
		
		/// <summary>
		/// Player spawns in PVP and PVE need stock left in availableUnits. Replay spawns skip that
		/// check and become Bot units. The method returns false, after showing the unavailable
		/// message, when stock is empty or the pool returns nothing. Otherwise the unit is
		/// initialised, registered with the unit model and reported to the battle model, and the
		/// method returns true.
		/// </summary>
		public bool SpawnUnit(int unitId, int unitUniqId, Block block)
		{
			UnitBehaviour.UnitBehaviourType unitType = UnitBehaviour.UnitBehaviourType.Attack;
			
			// Check if there's any available instance for this specific unitId to spawn
			switch (battleModel.Type)
			{
				case BattleModel.BattleType.PVP:
				case BattleModel.BattleType.PVE:
					if (availableUnits[unitId] <= 0)
					{
						DisplayUnavailableUnit();
						
						return false;
					}
					break;
				case BattleModel.BattleType.Replay:
					unitType = UnitBehaviour.UnitBehaviourType.Bot;
					break;
			}
			
			// Battle tips
			battleTipsLabel.gameObject.SetActive(false);
			
			GameObject prefab = prefabModel.UnitPrefabs[unitId];
			GameObject spawned = PoolManager.Get("OffensiveUnits").Spawn(prefab);
			Debug.Log(this + " SpawnUnit: " + unitId + " " + spawned);
			
			if (spawned != null)
			{
				SoundManager.i.PlaySound(SoundManager.i.sfx_troop_spawn);
				
				UnitBehaviour unitBehaviour = spawned.GetComponent<UnitBehaviour>();
				
				spawnedUnits.Add(unitBehaviour);
				
				switch (battleModel.Type)
				{
					case BattleModel.BattleType.PVP:
					case BattleModel.BattleType.PVE:
						// Only player-controlled units are recorded. Replays play back what was
						// recorded.
						unitBehaviour.StartRecording();
						break;
				}
				
				unitBehaviour.Init(unitType, unitId, battleModel.GetAttackerUnitLevel(unitId), battleModel.AttackerUserId, block, true);
				
				unitModel.AddUnit(unitBehaviour);
				
				// Tutorial
				if (DataManager.Instance.Get<UserModel>().TutorialSteps.Count > 0)
				{
					if (unitBehaviour.UnitData.id == 2) // Archer
					{
						// The tutorial archer closes its spawn block, removes the arrow, gets a
						// fixed damage of 150 and is followed by the camera.
						block.IsSpawnPoint = false;
						
						HOTween.Kill(GameArrow.transform);
						GameArrow.SetActive(false);
						
						unitBehaviour.StatsComponent.damage = 150;
						archerTutorial = unitBehaviour;
						DungeonGame.Instance.mapGestures.FollowGameObject(archerTutorial.gameObject);
						
						AnalyticsManager.i.LogEvent(AnalyticsManagerEvents.TUTO_ArcherSpawned);
					}
					
					if (unitBehaviour.UnitData.id == 1) // Swordman
					{
						// Tutorial units with id 1 deal double damage. The second one removes the
						// arrow and flies the camera out over 5 seconds.
						unitBehaviour.StatsComponent.damage *= 2;
						
						numberOfSwordman++;
						
						if (numberOfSwordman == 2)
						{
							HOTween.Kill(GameArrow.transform);
							GameArrow.SetActive(false);
							
							DungeonGame.Instance.mapGestures.FlyTo(new Vector3(0, 0, 0), 5);
							
							AnalyticsManager.i.LogEvent(AnalyticsManagerEvents.TUTO_SwordmanSpawned);
						}
					}
				}
				
				UnityEngine.Object spawnEffectPrefab = DungeonGameResources.Load(DungeonGameResources.ResourceType.SpawnPoints, "SpawnEffect");
				GameObject effect = (GameObject)MonoBehaviour.Instantiate(spawnEffectPrefab);
				effect.transform.localPosition = new Vector3(unitBehaviour.transform.position.x, unitBehaviour.transform.position.y, 0);
				
				Block mainBlock = mapModel.GetMainBlock(block.Coords.X, block.Coords.Y);
				if (block.Flag != null) block.Flag.PlayHighlight();
				
				// Passes the unique id so the battle model can tell units apart, and uses the same
				// ids during replays.
				battleModel.SpawnAttackerUnit(unitBehaviour, unitUniqId, block);
				
				return true;
			}
			else
			{
				DisplayUnavailableUnit();
				
				return false;
			}
		}
		
		/// <summary>
		/// Adds up the remaining stock of every BastionTroop unit to choose a message: some troops
		/// left, or none. It then flashes the selected button. Earlier tweens are killed and the
		/// colour and scale reset first, so repeated taps do not stack. The flash yoyos twice in
		/// 0.2 seconds.
		/// </summary>
		private void DisplayUnavailableUnit()
		{
			IDictionary<int, IItemVO> vos = DataManager.Instance.Get<GameModel>().Get<UnitVO>();
			int troops = 0;
			foreach(KeyValuePair<int, IItemVO> entry in vos)
			{
				UnitVO vo = (UnitVO)entry.Value;
				if (vo.Category == (int)UnitCategory.BastionTroop)
				{
					troops += GetAvailableUnitsCount(entry.Key);
				}
			}
			if (troops > 0)
			{
				DataManager.Instance.Get<GameModel>().DisplayMessage(Language.Get("WF_ALERT_NEGATIVE_8"), SystemMessageType.Negative);
			}
			else
			{
				DataManager.Instance.Get<GameModel>().DisplayMessage(Language.Get("WF_ALERT_NEGATIVE_9"), SystemMessageType.Negative);
			}
			
			tk2dSprite sprite = unitButtons[selectedUnitId].transform.Find("ButtonGraphic").GetComponent<tk2dSprite>();
			
			HOTween.Kill(sprite);
			sprite.color = new Color(0.5F, 0.5F, 0.5F, 0.5F);
			sprite.scale = new Vector3(0.75F, 0.75F, 1F);
			
			TweenParms parms = new TweenParms();
			parms.Prop("color", new Color(255F/255F, 51F/255F, 51F/255F, 0.5F));
			parms.Prop("scale", new Vector3(0.9F, 0.9F, 1F));
			
			parms.Ease(EaseType.EaseInSine);
			parms.Loops(2, LoopType.Yoyo);
			
			HOTween.To(sprite, 0.2F, parms);
		}
		
		/// <summary>
		/// Runs after the archer's damage tween ends. It deactivates the archer, shows the second
		/// text and moves the arrow, selects unit 1, and sets time to 0.001 so the battle almost
		/// stops until OnSpawnPointHintClicked sets it back to 1.
		/// </summary>
		private void OnShowGirlComplete(TweenEvent p_callbackData)
		{
			archerTutorial.Deactivate();
			GameArrow.SetActive(true);
			
			GameObject girlRes = (GameObject) MonoBehaviour.Instantiate(Resources.Load("Prefabs/Popups/GirlInfoPanel"));
			girlRes.transform.position = new Vector3(-10000, 0, -40);

			girlRes.GetComponent<GirlInfoPanelBehaviour>().InitWithoutAnims(Language.Get("WF_SLIDE_CONTENT_21"), 0);
			girlRes.GetComponent<GirlInfoPanelBehaviour>().OnClick += OnSpawnPointHintClicked;
			
			AnalyticsManager.i.LogEvent(AnalyticsManagerEvents.TUTO_SecondTextCompleted);
			
			GameArrow.transform.position = new Vector3(-1160, 400, -999);
			TweenParms parms = new TweenParms();
			parms.Prop("position", GameArrow.transform.position + new Vector3(0, 40, 0));
			parms.Ease(EaseType.EaseInSine);
			parms.Loops(-1, LoopType.Yoyo);
			
			HOTween.To(GameArrow.transform, 0.7F, parms);
			
			selectedUnitId = 1;
			
			selectedBorder.transform.localPosition = new Vector3(62, 136, selectedBorder.transform.position.z);
			
			Time.timeScale = 0.001f;
		}
		
		/// <summary>
		/// In the tutorial, the first destroyed defensive building tweens the archer's damage down
		/// to 25 over 2 seconds, which then triggers OnShowGirlComplete. Any building that is not
		/// the base opens a new spawn point: every block it depended on is marked as a spawn point
		/// and shares one flag, which lets MapGesturesClick accept taps there.
		/// </summary>
		private void BuildingDefensiveComponentDestroyed(object sender, ItemEventArgs e)
		{
			BuildingBehaviour b = (BuildingBehaviour)e.Item;
			
			if (b.BuildingData.Category == BuildingVO.BuildingCategory.Defensive && DataManager.Instance.Get<UserModel>().TutorialSteps.Count > 0 && secondSlideShown == false)
			{
				secondSlideShown = true;
				
				DungeonGame.Instance.mapGestures.StopFollow();
				
				TweenParms parms = new TweenParms();
				
				parms.Prop("damage", 25);
				parms.Ease(EaseType.Linear);
				parms.OnComplete(OnShowGirlComplete);
				
				HOTween.To(archerTutorial.StatsComponent, 2, parms);
			}
			
			if (b.BuildingData.Category != BuildingVO.BuildingCategory.Base)
			{
				DungeonGame.Instance.mapGestures.Shake();
				
				UnityEngine.Object spawnPointPrefab = DungeonGameResources.Load(DungeonGameResources.ResourceType.SpawnPoints, "SpawnPoint");
				// The spawn point is placed at the building's position, pulled forward in z by
				// PositionZSortingOffset.
				GameObject spawnPointSpawned = PoolManager.Get("SpawnPoints").Spawn(spawnPointPrefab, b.transform.position + new Vector3(0, 0, -DataManager.Instance.Get<ConfigModel>().AppConfig.PositionZSortingOffset), Quaternion.identity);
				
				Block mainBlock = mapModel.Map.GetNode(b.MapPositionComponent.NodeCoords.X, b.MapPositionComponent.NodeCoords.Y) as Block;
				List<Block> dependencies = new List<Block>(mainBlock.Dependencies);
				for (int i = 0; i < dependencies.Count; i++)
				{
					dependencies[i].IsSpawnPoint = true;
					dependencies[i].Flag = spawnPointSpawned.GetComponent<SpawnFlagBehaviour>();
				}
			}
			else
			{
				// Destroying the base gives a stronger shake and opens no spawn point.
				DungeonGame.Instance.mapGestures.Shake(40, 0.6F);
			}
		}
		
		/// <summary>
		/// Closes the tutorial pause: the camera flies to the hint area and normal time resumes.
		/// </summary>
		private void OnSpawnPointHintClicked()
		{
			DungeonGame.Instance.mapGestures.FlyTo(new Vector3(-1152, -128, 0), 5);
			Time.timeScale = 1;
		}
		
		/// <summary>
		/// A win and a loss are handled the same way; only BattleFinished moves the FSM on.
		/// </summary>
		private void BattleWin(object sender, EventArgs e)
		{
			ProcessBattleResult();
		}
		
		private void BattleLoose(object sender, EventArgs e)
		{
			ProcessBattleResult();
		}
		
		private void BattleFinished(object sender, EventArgs e)
		{
			DungeonGame.FSM.SendEvent("OnBattleFinish");
		}
		
		/// <summary>
		/// Stop halts the countdown in OnUpdate and hides the HUD.
		/// </summary>
		private void ProcessBattleResult() {
			state = BattleState.Stop;
			hud.gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Uses scaled deltaTime, so at 2x the countdown runs twice as fast in real time, and at
		/// 0.001 it nearly stops. Subtracting one keeps the remainder: 0.98 plus 0.05 fires one
		/// tick and leaves 0.03.
		/// </summary>
		public override void OnUpdate()
		{
			if (state == BattleState.Scout || state == BattleState.Play)
			{
				tickTimer = tickTimer + (Time.deltaTime);
				if (tickTimer >= 1f)
				{
					tickTimer--;
					
					UpdateTimer();
				}
			}
		}
		
		/// <summary>
		/// For PVP and PVE, reaching zero while scouting starts the battle, which resets the timer.
		/// Reaching zero in Play asks the FSM to retreat. The colour is yellow in the last five
		/// seconds of scouting and red in the last ten seconds of play.
		/// </summary>
		private void UpdateTimer()
		{
				timer--;
				
				switch (battleModel.Type)
				{
					case BattleModel.BattleType.PVP:
					case BattleModel.BattleType.PVE:
						if (timer <= 0) {
							switch (state) {
								case BattleState.Scout:
									StartBattle();
									break;
								case BattleState.Play:
									DungeonGame.FSM.SendEvent("OnBattleRetreat");
									break;
							}
						}
						break;
				}
				
				battleTimer.text = TimeFormat.SecondsToMinuteSeconds(timer);
				if (state == BattleState.Scout && timer < 6)
				{
					battleTimer.color = Color.yellow;
				}
				else if (state == BattleState.Play && timer < 11)
				{
					battleTimer.color = Color.red;
				}
				else
				{
					battleTimer.color = Color.white;
				}
		}
		
		/// <summary>
		/// Removes the handlers that OnEnter and InitUnitsButtons attached. The per-type switches
		/// matter because unitButtons and the replay subscription exist only for their own battle
		/// types. The popup handler is removed only if a purchase popup is still open.
		/// </summary>
		public override void OnExit()
		{
			switch (battleModel.Type)
			{
				case BattleModel.BattleType.Replay:
					battleModel.BattleReplayUnitSpawned -= OnBattleReplayUnitSpawned;
					break;
				default:
					break;
			}
			
			battleModel.Win -= BattleWin;
			battleModel.Loose -= BattleLoose;
			battleModel.BattleFinished -= BattleFinished;
			battleModel.BuildingDestroyed -= BuildingDefensiveComponentDestroyed;
			retreatButton.OnClick -= BattleRetreat;
			battleModel.LootedResourcesUpdate -= OnLootedResourcesUpdate;
			
			switch (battleModel.Type)
			{
				case BattleModel.BattleType.PVP:
				case BattleModel.BattleType.PVE:
					DungeonGame.Instance.mapGestures.Clicked -= MapGesturesClick;
					
					foreach (KeyValuePair<int, tk2dUIItem> unitButton in unitButtons) {
						unitButton.Value.OnClickUIItem -= UnitButtonOnClick;
					}
					break;
			}
			
			nextButton.OnClick -= OnNextClicked;
			likeButton.OnClick -= OnLikeClicked;
			
			if (buyResourcesContent != null) {
				buyResourcesContent.OnClick -= BuyResourcesPopupClicked;
			}
		}
	}
}
