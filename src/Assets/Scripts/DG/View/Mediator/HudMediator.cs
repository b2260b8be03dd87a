using UnityEngine;
using System.Collections.Generic;
using System;

using DG.Core;
using DG.DataStructures;
using DG.Gameplay;
using DG.Gameplay.Items;
using DG.Gameplay.Items.Units;
using DG.Model;
using DG.Commands.Net;
using DG.Stats;
using DG.Utils;
using DG.UI;
using DG.UI.Panels;
using DG.VO;

using Holoville.HOTween;

using Zenrorel.Core;

namespace DG.View.Mediator
{
	/// <summary>
	/// The mediator class that manage the in game HUD.
	/// </summary>
	public class HudMediator : DGBehaviour
	{
		/// <summary>
		/// The ui to deactivate in cycle mode.
		/// </summary>
		public GameObject deactivatedUI;
		/// <summary>
		/// The user info section.
		/// </summary>
		public GameObject UserInfos;
		/// <summary>
		/// The cycle user info section.
		/// </summary>
		public GameObject CycleUserInfos;
		/// <summary>
		/// The left buttons in the table.
		/// </summary>
		public Transform LeftButtons;
		/// <summary>
		/// The chat component.
		/// </summary>
		public ChatBehaviour chat;
		/// <summary>
		/// The gold bar component.
		/// </summary>
		public ResourceInfoComponent goldBar;
		/// <summary>
		/// The food bar component.
		/// </summary>
		public ResourceInfoComponent foodBar;
		/// <summary>
		/// The mana bar component.
		/// </summary>
		public ResourceInfoComponent manaBar;
		/// <summary>
		/// The player name label.
		/// </summary>
		public tk2dTextMesh playerNameText;
		/// <summary>
		/// The player likes label.
		/// </summary>
		public tk2dTextMesh playerLikesLabel;
		/// <summary>
		/// The player cycles label.
		/// </summary>
		public tk2dTextMesh playerCyclesLabel;
		/// <summary>
		/// The player house label.
		/// </summary>
		public tk2dTextMesh playerHouseLabel;
		/// <summary>
		/// The cycle player name text label.
		/// </summary>
		public tk2dTextMesh cyclePlayerNameText;
		/// <summary>
		/// The cycle player likes label.
		/// </summary>
		public tk2dTextMesh cyclePlayerLikesLabel;
		/// <summary>
		/// The cycle player house label.
		/// </summary>
		public tk2dTextMesh cyclePlayerHouseLabel;
		/// <summary>
		/// The player house icon.
		/// </summary>
		public tk2dSprite playerHouseIcon;
		/// <summary>
		/// The trophies label.
		/// </summary>
		public tk2dTextMesh trophiesLabel;
		/// <summary>
		/// The diamond amount text label.
		/// </summary>
		public tk2dTextMesh diamondAmountText;
		/// <summary>
		/// The house button.
		/// </summary>
		public tk2dUIItem houseButton;
		/// <summary>
		/// The cycle button.
		/// </summary>
		public tk2dUIItem cycleButton;
		/// <summary>
		/// The unit count label.
		/// </summary>
		public tk2dTextMesh unitCountLabel;
		/// <summary>
		/// The troops gauge transform.
		/// </summary>
		public Transform troopsGauge;
		/// <summary>
		/// The workers gauge transform.
		/// </summary>
		public Transform workersGauge;
		/// <summary>
		/// The workers count label.
		/// </summary>
		public tk2dTextMesh workersCountLabel;
		/// <summary>
		/// The shield gauge transform.
		/// </summary>
		public Transform shieldGauge;
		/// <summary>
		/// The shield value label.
		/// </summary>
		public tk2dTextMesh shieldValueLabel;
		/// <summary>
		/// The cycle days left label.
		/// </summary>
		public tk2dTextMesh cycleDaysLabel;
		/// <summary>
		/// The cycle timer label.
		/// </summary>
		public tk2dTextMesh cycleTimerLabel;
		/// <summary>
		/// The attack mode button.
		/// </summary>
		public tk2dUIItem attackButton;
		/// <summary>
		/// The settings button.
		/// </summary>
		public tk2dUIItem settingsButton;
		/// <summary>
		/// The shop button.
		/// </summary>
		public tk2dUIItem shopButton;
		/// <summary>
		/// The buy gems button.
		/// </summary>
		public tk2dUIItem buyGemsButton;
		/// <summary>
		/// The bastion button.
		/// </summary>
		public tk2dUIItem troopsButton;
		/// <summary>
		/// The keep button.
		/// </summary>
		public tk2dUIItem workersButton;
		/// <summary>
		/// The shield button.
		/// </summary>
		public tk2dUIItem shieldButton;
		/// <summary>
		/// The reports button.
		/// </summary>
		public tk2dUIItem reportsButton;
		/// <summary>
		/// The trophies button.
		/// </summary>
		public tk2dUIItem trophiesButton;
		/// <summary>
		/// The quests button.
		/// </summary>
		public tk2dUIItem questsButton;
		/// <summary>
		/// The edit mode button.
		/// </summary>
		public tk2dUIItem editButton;
		/// <summary>
		/// The friend button.
		/// </summary>
		public tk2dUIItem friendsButton;
		/// <summary>
		/// The inventory button.
		/// </summary>
		public tk2dUIItem inventoryButton;
		/// <summary>
		/// The reports notification box.
		/// </summary>
		public NotificationBoxBehaviour reportsNotification;
		/// <summary>
		/// The quests notification box.
		/// </summary>
		public NotificationBoxBehaviour questsNotification;
		/// <summary>
		/// The build notification box.
		/// </summary>
		public NotificationBoxBehaviour buildNotification;
		/// <summary>
		/// The battle panel.
		/// </summary>
		public BattlePanelBehaviour battlePanel;
		/// <summary>
		/// The quest button sprite.
		/// </summary>
		public tk2dSprite questButtonSprite;
		/// <summary>
		/// The build button sprite.
		/// </summary>
		public tk2dSprite buildButtonSprite;
		/// <summary>
		/// The attack button sprite.
		/// </summary>
		public tk2dSprite attackButtonSprite;

		/// <summary>
		/// The server model.
		/// </summary>
		private ServerModel serverModel;
		/// <summary>
		/// The user model.
		/// </summary>
		private UserModel userModel;
		/// <summary>
		/// The map model.
		/// </summary>
		private MapModel mapModel;
		/// <summary>
		/// The game model.
		/// </summary>
		private GameModel gameModel;
		/// <summary>
		/// The unit model.
		/// </summary>
		private UnitModel unitModel;
		/// <summary>
		/// The prefab model.
		/// </summary>
		private PrefabModel prefabModel;
		/// <summary>
		/// The config model.
		/// </summary>
		private ConfigModel configModel;

		/// <summary>
		/// The reset counter.
		/// </summary>
		private int resetCounter = 0;
		/// <summary>
		/// The remaining time before the end of the cycle.
		/// </summary>
		private int cycleRemainingTime = 0;
		/// <summary>
		/// The unit capacity.
		/// </summary>
		private int unitCapacity = 0;
		/// <summary>
		/// The unit on field.
		/// </summary>
		private int unitOnField = 0;
		/// <summary>
		/// The reports notification done flag.
		/// </summary>
		private bool reportsNotificationDone = false;

		/// <summary>
		/// The buttons array.
		/// </summary>
		private tk2dUIItem[] buttons;
		/// <summary>
		/// The show units ready message flag.
		/// </summary>
		private bool showUnitsReadyMessage = false;
		/// <summary>
		/// The current house.
		/// </summary>
		private int currentHouse;

		/// <summary>
		/// Awake this instance.
		/// </summary>
		private void Awake() {
			// Models are fetched in Awake because OnEnable, which runs before Start, subscribes to
			// their events.
			this.serverModel = Singleton<DataManager>.Instance.Get<ServerModel>();
			this.userModel = Singleton<DataManager>.Instance.Get<UserModel>();
			this.mapModel = Singleton<DataManager>.Instance.Get<MapModel>();
			this.gameModel = Singleton<DataManager>.Instance.Get<GameModel>();
			this.unitModel = Singleton<DataManager>.Instance.Get<UnitModel>();
			this.prefabModel = Singleton<DataManager>.Instance.Get<PrefabModel>();
			this.configModel = Singleton<DataManager>.Instance.Get<ConfigModel>();
		}		
	
		/// <summary>
		/// Start this instance.
		/// </summary>
		private void Start() {
			// ToggleButtons iterates this array, so it only works once Start has run.
			this.buttons = new tk2dUIItem[] { 
				this.settingsButton,
				this.attackButton,
				this.shopButton, 
				this.buyGemsButton, 
				this.troopsButton, 
				this.workersButton,
				this.shieldButton,
				this.reportsButton,
				this.questsButton,
				this.friendsButton,
				this.inventoryButton,
				this.houseButton,
				this.cycleButton,
				this.editButton,
				this.trophiesButton
			};

			Debug.Log(this + " " + this.userModel.TutorialSteps.Count);
			// While tutorial steps remain, every HUD button is off. OnTutorialCompleted turns them
			// back on.
			if (this.userModel.TutorialSteps.Count > 0) {
				this.ToggleButtons(false);
			} else {
				this.ToggleButtons(true);
			}
			
			this.reportsNotification.Disable();
			this.questsNotification.Disable();
			this.buildNotification.Disable();
		}

		private void OnTutorialCompleted (object sender, EventArgs e)
		{
			ToggleButtons(true);
			SoundManager.i.PlaySound(SoundManager.i.sfx_jingle_logo_game);

			// One TweenParms drives all three sprites. Their colour pulses to dark grey and back
			// forever, until the matching click handler kills the tween and resets the sprite to
			// black.
			TweenParms operations = new TweenParms().Prop("color",new Color(0.2f, 0.2f, 0.2f)).Loops(-1, LoopType.Yoyo);
			HOTween.To(questButtonSprite, 0.7f, operations);
			HOTween.To(buildButtonSprite, 0.7f, operations);
			HOTween.To(attackButtonSprite, 0.7f, operations);
		}
		
		/// <summary>
		/// Updates the unit status.
		/// </summary>
		public void UpdateUnitStatus() {
			// From now on, each added troop shows the "units ready" message once the field is
			// full.
			this.showUnitsReadyMessage = true;
			
			this.UpdateUnitCountLabel(this.showUnitsReadyMessage);
		}

		/// <summary>
		/// Raises the enable event.
		/// </summary>
		private void OnEnable() {
			this.userModel.TutorialCompleted += this.OnTutorialCompleted;
			this.userModel.AccountChanged+= this.OnAccountDataChange;
			this.userModel.ResourceEarned += this.OnResourceEarned;
			this.userModel.ImmunityUpdated += this.OnImmunityUpdated;
			this.mapModel.BuildingAdded += this.OnBuildingAdded;
			this.unitModel.TroopAdded += this.OnTroopAdded;
			this.unitModel.WorkerAdded += this.OnWorkerChange;
			this.unitModel.WorkerActionChanged += this.OnWorkerChange;
			
			this.settingsButton.OnClick += this.OnSettingsClicked;
			this.attackButton.OnClick += this.OnAttackClicked;
			this.shopButton.OnClick += this.OnShopClicked;
			this.buyGemsButton.OnClick += this.OnBuyGemsClicked;
			this.troopsButton.OnClick += this.OnTroopsClicked;
			this.workersButton.OnClick += this.OnWorkersClicked;
			this.shieldButton.OnClick += this.OnShieldClicked;
			this.reportsButton.OnClick += this.OnReportsClicked;
			this.questsButton.OnClick += this.OnQuestsClicked;
			this.trophiesButton.OnClick += this.OnTrophiesClicked;
			this.editButton.OnClick += this.OnEditClicked;
			this.friendsButton.OnClick += this.OnFriendsClicked;
			this.inventoryButton.OnClick += this.OnOpenChat;
			this.houseButton.OnClick += this.OnHouseButtonClick;
			this.cycleButton.OnClick += this.OnCycleButtonClick;
		}
		
		/// <summary>
		/// Raises the disable event.
		/// </summary>
		private void OnDisable() {
			this.userModel.TutorialCompleted -= this.OnTutorialCompleted;
			this.userModel.AccountChanged -= this.OnAccountDataChange;
			this.userModel.ResourceEarned -= this.OnResourceEarned;
			this.userModel.ImmunityUpdated -= this.OnImmunityUpdated;
			this.mapModel.BuildingAdded -= this.OnBuildingAdded;
			this.unitModel.TroopAdded -= this.OnTroopAdded;
			this.unitModel.WorkerAdded -= this.OnWorkerChange;
			this.unitModel.WorkerActionChanged -= this.OnWorkerChange;
			
			this.settingsButton.OnClick -= this.OnSettingsClicked;
			this.attackButton.OnClick -= this.OnAttackClicked;
			this.shopButton.OnClick -= this.OnShopClicked;
			this.buyGemsButton.OnClick -= this.OnBuyGemsClicked;
			this.troopsButton.OnClick -= this.OnTroopsClicked;
			this.workersButton.OnClick -= this.OnWorkersClicked;
			this.shieldButton.OnClick -= this.OnShieldClicked;
			this.reportsButton.OnClick -= this.OnReportsClicked;
			this.questsButton.OnClick -= this.OnQuestsClicked;
			this.trophiesButton.OnClick -= this.OnTrophiesClicked;
			this.editButton.OnClick -= this.OnEditClicked;
			this.friendsButton.OnClick -= this.OnFriendsClicked;
			this.inventoryButton.OnClick -= this.OnOpenChat;
			this.houseButton.OnClick -= this.OnHouseButtonClick;
			this.cycleButton.OnClick -= this.OnCycleButtonClick;
		}

		/// <summary>
		/// Toggles the buttons.
		/// </summary>
		/// <param name="activated">If set to <c>true</c> activated.</param>
		public void ToggleButtons(bool activated) {
			foreach(tk2dUIItem button in this.buttons) {
				button.enabled = activated;
			}
		}

		/// <summary>
		/// Raises the open chat event.
		/// </summary>
		private void OnOpenChat() {
			this.chat.OnOpenClick();
		}

		/// <summary>
		/// Raises the auto attack clicked event.
		/// </summary>
		private void OnAutoAttackClicked() {
			// The model is reset and the type set before the FSM event, so the battle menu sees
			// AutoAttack.
			Singleton<DataManager>.Instance.Get<BattleModel>().ResetModel();
			Singleton<DataManager>.Instance.Get<BattleModel>().Type = BattleModel.BattleType.AutoAttack;
			DungeonGame.FSM.SendEvent("OnBattleMenuButtonClicked");
		}

		/// <summary>
		/// Raises the friends clicked event.
		/// </summary>
		private void OnFriendsClicked() {
			// Friends are not available in cycle mode; a negative message is shown instead.
			if (!this.serverModel.IsCycle) {
				DungeonGame.FSM.SendEvent("OnEditModeExit");
				PopupHelper.DisplayFriendsPopup();
				this.reportsNotification.Disable();
			} else {
				Singleton<DataManager>.Instance.Get<GameModel>().DisplayMessage(Language.Get("WF_PANEL_CONTENT_4"), SystemMessageType.Negative);
			}
		}

		/// <summary>
		/// Raises the reports clicked event.
		/// </summary>
		private void OnReportsClicked() {
			DungeonGame.FSM.SendEvent("OnEditModeExit");
			AnalyticsManager.i.LogEventWithStrongHoldLevel(AnalyticsManagerEvents.CITY_Open_ReportsPanel);
			
			GameObject panelObject = (GameObject)Instantiate(Resources.Load("Prefabs/Popups/ReportsPanel"));
			panelObject.GetComponent<ReportsPanelBehaviour>().init();
			Singleton<PopupManager>.Instance.ShowPopup("LargePopup", PopupManager.PopupButton.Close, Language.Get("WF_PANEL_TITLE_5"), panelObject);
			this.reportsNotification.Disable();
		}
		
		/// <summary>
		/// Raises the edit clicked event.
		/// </summary>
		private void OnEditClicked() {
			DungeonGame.FSM.SendEvent("OnEditButtonClicked");
		}
		
		/// <summary>
		/// Raises the quests clicked event.
		/// </summary>
		private void OnQuestsClicked() {
			HOTween.Kill(this.questButtonSprite);
			this.questButtonSprite.color = new Color(0,0,0);

			DungeonGame.FSM.SendEvent("OnEditModeExit");
			AnalyticsManager.i.LogEvent(AnalyticsManagerEvents.CITY_Open_QuestsPanel);
			PopupHelper.DisplayQuests(this.userModel.Quests);
			this.questsNotification.Disable();
		}

		/// <summary>
		/// Raises the trophies clicked event.
		/// </summary>
		private void OnTrophiesClicked() {
			DungeonGame.FSM.SendEvent("OnEditModeExit");
			PopupHelper.DisplayLeaderboard();
		}

		/// <summary>
		/// Raises the troops clicked event.
		/// </summary>
		private void OnTroopsClicked() {
			DungeonGame.FSM.SendEvent("OnEditModeExit");
			AnalyticsManager.i.LogEventWithStrongHoldLevel(AnalyticsManagerEvents.CITY_Open_TroopsPanel);
			
			// Only bastions with level above 0 contribute units to the panel.
			IList<Block> bastions = this.mapModel.BuildingsByCategory[BuildingCategory.Bastion];
			List<IDictionary<UnitVO,int>> units = new List<IDictionary<UnitVO, int>> ();
			foreach (Block bastion in bastions) {
				if (bastion.Building.StatsComponent.level > 0) {
					units.Add(bastion.Building.gameObject.GetComponent<TrainComponent>().ComputeOriginalUnitsSize());
				}
			}
			
			GameObject panelObject = (GameObject)Instantiate(Resources.Load("Prefabs/Popups/TroopsPanel"));
			panelObject.GetComponent<TroopsPanelBehaviour>().init(units);
			
			// The title embeds the current count text, e.g. "12/40".
			string title = string.Format(Language.Get("WF_PANEL_TITLE_7"), this.unitCountLabel.text);
			Singleton<PopupManager>.Instance.ShowPopup("LargePopup", PopupManager.PopupButton.Close, title, panelObject);
		}

		/// <summary>
		/// Raises the workers clicked event.
		/// </summary>
		private void OnWorkersClicked() {
			// Opens the shop on the first Worker item enumerated, or passes -1 when there is none.
			int workerItemId = -1;
			IDictionary<int,IItemVO> shopItemVOs = this.gameModel.Get<ShopVO>();
			foreach (KeyValuePair<int, IItemVO> pair in shopItemVOs) {
				ShopVO item = pair.Value as ShopVO;
				if (item.Category == (int)ShopCategory.Worker) {
					workerItemId = item.id;
					break;
				}
			}
			
			PopupHelper.DisplayShop(workerItemId);
		}

		/// <summary>
		/// Raises the shield clicked event.
		/// </summary>
		private void OnShieldClicked() {
			// Same lookup as for workers, for the first Shield item.
			int shieldItemId = -1;
			IDictionary<int,IItemVO> shopItemVOs = this.gameModel.Get<ShopVO>();
			foreach (KeyValuePair<int, IItemVO> pair in shopItemVOs) {
				ShopVO item = pair.Value as ShopVO;
				if (item.Category == (int)ShopCategory.Shield) {
					shieldItemId = item.id;
					break;
				}
			}
			
			PopupHelper.DisplayShop(shieldItemId);
		}

		/// <summary>
		/// Raises the buy gems clicked event.
		/// </summary>
		private void OnBuyGemsClicked() {
			GameObject panelObject = (GameObject)Instantiate(Resources.Load("Prefabs/Popups/TreasurePanel"));
			panelObject.GetComponent<TreasuresPanelBehaviour>().Init();
			Singleton<PopupManager>.Instance.ShowPopup("LargePopup", PopupManager.PopupButton.Close, Language.Get("WF_PANEL_CONTENT_64"), panelObject);

			AnalyticsManager.i.LogShopEnter();
		}

		/// <summary>
		/// Raises the shop clicked event.
		/// </summary>
		private void OnShopClicked() {
			HOTween.Kill(this.buildButtonSprite);
			this.buildButtonSprite.color = new Color(0,0,0);

			DungeonGame.FSM.SendEvent("OnEditModeExit");
			PopupHelper.DisplayShop();
		}

		/// <summary>
		/// Raises the attack clicked event.
		/// </summary>
		private void OnAttackClicked() {
			// In cycle mode, attacks are refused once the remaining time is at or below
			// CycleDisableAttacksTimeBeforeEnd. With a threshold of 3600 and 3000 s left, the
			// click is refused. cycleRemainingTime only changes while UpdateCycleTimer runs.
			if (!(this.serverModel.IsCycle && this.cycleRemainingTime <= this.configModel.GameConfig.CycleDisableAttacksTimeBeforeEnd)) {
				HOTween.Kill(this.attackButtonSprite);
				this.attackButtonSprite.color = new Color(0,0,0);

				DungeonGame.FSM.SendEvent("OnEditModeExit");
				
				BattleModel battleModel = Singleton<DataManager>.Instance.Get<BattleModel>();
				UserModel userModel = Singleton<DataManager>.Instance.Get<UserModel>();
				bool hasOffensiveUnits = battleModel.HasOffensiveUnits(userModel.UserId);
				
				if (hasOffensiveUnits) {
					this.battlePanel.Init(this.userModel.PveBattles);
					// Moves the HUD camera to the battle panel at x -18000 and turns off the game
					// camera.
					DungeonGame.HUDCamera.transform.position = new Vector3(-18000, 0, 0);
					DungeonGame.GameCamera.gameObject.SetActive(false);
				} else {
					Singleton<DataManager>.Instance.Get<GameModel>().DisplayMessage(Language.Get("WF_ALERT_NEGATIVE_13"), SystemMessageType.Negative);
				}
				
			} else {
				Singleton<DataManager>.Instance.Get<GameModel>().DisplayMessage(Language.Get("WFC_ALERT_NEGATIVE_1"), SystemMessageType.Negative);
			}
		}

		/// <summary>
		/// Raises the settings clicked event.
		/// </summary>
		private void OnSettingsClicked() {
			GameObject panelObject = (GameObject)Instantiate(Resources.Load("Prefabs/Popups/SettingsPanel"));
			Singleton<PopupManager>.Instance.ShowPopup("LargePopup", PopupManager.PopupButton.Close, Language.Get("WF_PANEL_TITLE_6"), panelObject);
		}

		/// <summary>
		/// Raises the troop added event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="args">Arguments.</param>
		private void OnTroopAdded(object sender, AddTroopEventArgs args) {
			// Only the user's own bastion troops count toward the field total.
			if (!(args.Unit.StatsComponent.ownerId == this.userModel.UserId && args.Unit.UnitData.Category == (int)UnitCategory.BastionTroop)) {
				return;
			}
			// Counts housing space, not heads: two units of space 5 add 10.
			this.unitOnField += args.UnitData.HousingSpace;
		
			// During the tutorial, the action manager gets the running total, and new troops get
			// fixed health 3000 with detection on.
			if (this.userModel.TutorialSteps.Count > 0) {
				ActionManager.i.UnitProduced(this.unitOnField);
		
				if(args.Unit != null) {
					args.Unit.StatsComponent.health = 3000;
					args.Unit.DetectionComponent.enabled = true;
				}
		
				this.UpdateUnitCountLabel(false);
			} else{
				UpdateUnitCountLabel(this.showUnitsReadyMessage);
			}
		
			if(this.troopsGauge != null) {
				// Killing the running tween and resetting the scale first keeps repeated events
				// from stacking pulses. The pulse goes 1 -> 1.3 -> 1 in 0.4 s.
				HOTween.Kill(this.troopsGauge);
				this.troopsGauge.localScale = new Vector3(1,1,1);
				TweenParms operations = new TweenParms()
					.Prop("localScale", new Vector3(1.3f,1.3f,1))
					.Ease(EaseType.EaseInSine)
					.Loops(2, LoopType.Yoyo);
				HOTween.To(this.troopsGauge, 0.2f, operations);
			}	
	}
		/// <summary>
		/// Raises the worker change event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event arguments.</param>
		private void OnWorkerChange(object sender, EventArgs e) {
			// Shows available over total workers, e.g. "2/5".
			this.workersCountLabel.text = Singleton<DataManager>.Instance.Get<UnitModel>().GetAvailableWorkersCount() + "/" + this.unitModel.Workers.Count;
			
			if(this.workersGauge != null) {
				HOTween.Kill(this.workersGauge);
				this.workersGauge.localScale = new Vector3(1,1,1);
				TweenParms operations = new TweenParms()
					.Prop("localScale", new Vector3(1.3f,1.3f,1))
					.Ease(EaseType.EaseInSine)
					.Loops(2, LoopType.Yoyo);
				HOTween.To(this.workersGauge, 0.2f, operations);
			}
		}
		
		/// <summary>
		/// Raises the building added event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event arguments.</param>
		private void OnBuildingAdded(object sender, SetBuildingEventArgs e) {
			// A null building adds nothing, but the build badge is still recomputed.
			if (e.Building != null) {
				if(e.Building.BuildingData.Category == BuildingCategory.Military) {
					if (e.Building.StatsComponent.level > 0) {
						// Military buildings add capacity only once built. The level-up handler is
						// attached either way.
						this.unitCapacity += e.Building.Capacity();
						this.UpdateUnitCountLabel(false);
					}
					e.Building.StatsComponent.LevelUpped += this.OnBastionLevelUp;
				} else if(e.Building.BuildingData.Category == BuildingCategory.Stronghold) {
					// The stronghold level is taken from the building once. Later level-ups
					// increment it by one instead of re-reading it.
					this.userModel.StrongholdLevel = e.Building.StatsComponent.level;
					e.Building.StatsComponent.LevelUpped += this.OnStrongholdLevelUp;
				}
			}
			this.ComputeAvailableBuildings();
		
		}
		
		/// <summary>
		/// Raises the stronghold level up event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event arguments.</param>
		private void OnStrongholdLevelUp(object sender, EventArgs e) {
			++this.userModel.StrongholdLevel;
			// The info panel appears only on the level-up that reaches stronghold level 3.
			if (this.userModel.StrongholdLevel == 3) {
				GameObject panelObject = (GameObject)Instantiate(Resources.Load("Prefabs/Popups/GirlInfoPanel"));
				GirlInfoPanelBehaviour girlInfoPanelBehaviour = panelObject.GetComponent<GirlInfoPanelBehaviour>();
				girlInfoPanelBehaviour.Init(Language.Get("WF_SLIDE_CONTENT_22"), 0, true);
			}
			this.ComputeAvailableBuildings();
		}
		
		/// <summary>
		/// Computes the available buildings.
		/// </summary>
		private void ComputeAvailableBuildings() {
			// Skipped until the stronghold level is known. The badge shows the sum over building
			// types of (max for the current stronghold level - built). For example, max 3 with 1
			// built adds 2. Types built beyond their max lower the total.
			// ConstructionForStrongholdLevel needs an entry for the current level.
			if (this.userModel.StrongholdLevel > 0) {
				int notificationNumber = 0;
				int currentStrongholdLevel = this.userModel.StrongholdLevel;
				IDictionary<int,IItemVO> buildingVOs = Singleton<DataManager>.Instance.Get<GameModel>().Get<BuildingVO>();
				foreach (KeyValuePair<int, IItemVO> buildingVoPair in buildingVOs) {
					BuildingVO buildingVO = (BuildingVO)buildingVoPair.Value;
					int builtBuildingsCount = Singleton<DataManager>.Instance.Get<MapModel>().FindBlocksByBuildingId(buildingVO.id).Count;
					int buildingMaximum = 0;
					if(buildingVO.ConstructionForStrongholdLevel != null) {
						buildingMaximum = buildingVO.ConstructionForStrongholdLevel[currentStrongholdLevel];
					}
					if (buildingMaximum > 0) {
						notificationNumber += buildingMaximum - builtBuildingsCount;
					}
				}
				if (notificationNumber > 0) {
					this.buildNotification.SetNumber(notificationNumber);
				} else {
					this.buildNotification.Disable();
				}
			}
		}

		/// <summary>
		/// Raises the bastion level up event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event arguments.</param>
		private void OnBastionLevelUp(object sender, EventArgs e) {
			// Assumes level already holds the new value when LevelUpped fires. Going from
			// capacities 20 to 30 raises unitCapacity by 10.
			StatsComponent statsComponent = (StatsComponent)sender;
			BuildingBehaviour building = statsComponent.gameObject.GetComponent<BuildingBehaviour>();
			this.unitCapacity = this.unitCapacity - building.BuildingData.Levels[building.StatsComponent.level - 1].Capacity + building.BuildingData.Levels[building.StatsComponent.level].Capacity;
			this.UpdateUnitCountLabel(false);
		}

		/// <summary>
		/// Updates the unit count label.
		/// </summary>
		/// <param name="showMessage">If set to <c>true</c> show message.</param>
		private void UpdateUnitCountLabel(bool showMessage) {
			this.unitCountLabel.text =  this.unitOnField + "/" + this.unitCapacity;
			// The message needs both the caller's flag and a full field (on field >= capacity).
			if (showMessage && this.unitOnField >= this.unitCapacity) {
				string message = Language.Get("WF_ALERT_POSITIVE_10");
				Singleton<DataManager>.Instance.Get<GameModel>().DisplayMessage(message, SystemMessageType.Positive);
			}
		}

		/// <summary>
		/// Raises the house button click event.
		/// </summary>
		private void OnHouseButtonClick() {
			// On DEV, QA and STAGING servers, the house and cycle buttons share resetCounter.
			// Every tap from the fifth on wipes PlayerPrefs, clears the account, and then loads
			// the quit scene.
			if (PlayerConfig.Instance.Server == PlayerConfig.ServerList.DEV || 
				PlayerConfig.Instance.Server == PlayerConfig.ServerList.QA ||
				PlayerConfig.Instance.Server == PlayerConfig.ServerList.STAGING) {
				this.resetCounter++;
				if(this.resetCounter >= 5) {
					PlayerPrefs.DeleteAll();
					ClearAccountCommand clearAccountCommand = new ClearAccountCommand();
					clearAccountCommand.Completed += this.OnClearAccountComplete;
					clearAccountCommand.Execute();
				}
			}
			// Needs HouseNeededStrongholdLevel. Only the first house building is used; nothing
			// opens if there is none.
			if(this.userModel.StrongholdLevel < Singleton<DataManager>.Instance.Get<ConfigModel>().GameConfig.HouseNeededStrongholdLevel)	{
				Singleton<DataManager>.Instance.Get<GameModel>().DisplayMessage(string.Format(Language.Get("WF_ALERT_NEGATIVE_28")), SystemMessageType.Negative);
			} else {
				List<HouseVO> houses = new List<HouseVO>();
				IDictionary<int, IItemVO> houseVOs = this.gameModel.Get<HouseVO>();
				foreach (KeyValuePair<int, IItemVO> housePair in houseVOs) {
					houses.Add ((HouseVO)housePair.Value);
				}

				IList<Block> houseBlocks = this.mapModel.BuildingsByCategory[BuildingCategory.HouseBuilding];
				if (houseBlocks != null && houseBlocks.Count > 0) {
					Block houseBlock = houseBlocks [0];
					PopupHelper.DisplayJoinHouse(houses, houseBlock.Building.GetComponent<HouseBuildingComponent>());
				}
			}
		}

		/// <summary>
		/// Raises the cycle button click event.
		/// </summary>
		private void OnCycleButtonClick() {
			if (PlayerConfig.Instance.Server == PlayerConfig.ServerList.DEV || 
				PlayerConfig.Instance.Server == PlayerConfig.ServerList.QA ||
				PlayerConfig.Instance.Server == PlayerConfig.ServerList.STAGING) {
				this.resetCounter++;
				if(this.resetCounter >= 5) {
					PlayerPrefs.DeleteAll();
					ClearAccountCommand clearAccountCommand = new ClearAccountCommand();
					clearAccountCommand.Completed += this.OnClearAccountComplete;
					clearAccountCommand.Execute();
				}
			}
			PopupHelper.DisplayWorldEndPopup();
		}
		
		/// <summary>
		/// Raises the clear account complete event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event arguments.</param>
		private void OnClearAccountComplete(object sender, EventArgs e) {
			Application.LoadLevel("DungeonParkAppQuit");
		}

		/// <summary>
		/// Refreshs the view.
		/// </summary>
		private void refreshView() {
			// Runs on every AccountChanged. The defense-report badge is computed only once per
			// mediator, and the quest badge only after the tutorial. Neither badge is cleared here
			// when its count is 0.
			this.goldBar.setData(this.userModel.GetResource(Resource.Gold), this.userModel.GetMaxResource(Resource.Gold));
			this.foodBar.setData(this.userModel.GetResource(Resource.Food), this.userModel.GetMaxResource(Resource.Food));
			this.manaBar.setData(this.userModel.GetResource(Resource.Mana), this.userModel.GetMaxResource(Resource.Mana));

			this.trophiesLabel.text = this.userModel.Trophies + (string.Empty);
			this.diamondAmountText.text = this.userModel.GetResource(Resource.Diamond).ToPrice();

			int newReports = 0;
			if (!this.reportsNotificationDone && this.userModel.DefenseReports.Count > 0) {
				this.reportsNotificationDone = true;

				foreach (BattleResult report in this.userModel.DefenseReports) {
					if (report.IsDefenderNew) {
						newReports++;
					}
				}

				if (newReports > 0) {
					this.reportsNotification.SetNumber(newReports);
				}
			}

			if (this.userModel.TutorialSteps.Count <= 0) {
				int newQuests = 0;
				foreach (QuestVO quest in this.userModel.Quests) {
					if (quest.IsNew) {
						newQuests++;
					}
				}
				if (newQuests > 0) {
					this.questsNotification.SetNumber(newQuests);
				}
			}
			this.UpdateUnitCountLabel(false);
			if (this.userModel.Immunity > this.serverModel.UTCTime) {
				// Cancelling before InvokeRepeating keeps repeated refreshes from running several
				// shield timers at once.
				this.CancelInvoke("UpdateShieldTimer");
				this.InvokeRepeating("UpdateShieldTimer", 0.0f, 1.0f);
			} else {
				this.shieldValueLabel.text = Language.Get("WF_GENERAL_UI_20");
			}
			if (this.serverModel.IsCycle) {
				// Reparenting under deactivatedUI hides the non-cycle info block in cycle mode.
				this.UserInfos.transform.parent = this.deactivatedUI.transform;
				this.CycleUserInfos.gameObject.SetActive(true);
				this.LeftButtons.transform.localPosition = new Vector3(0,-75,0);
				this.CancelInvoke("UpdateCycleTimer");
				// Cancelled first for the same reason as the shield timer.
				this.InvokeRepeating("UpdateCycleTimer", 0.0f, 1.0f);
				
				this.cyclePlayerNameText.text = this.userModel.DisplayName;
				this.cyclePlayerLikesLabel.text = this.userModel.Likes.ToString();
				this.playerCyclesLabel.text = this.userModel.CyclesCount.ToString();
				// Labels change only when the house id changes. currentHouse starts at 0, so a
				// user with no house keeps the prefab text.
				if (this.currentHouse != this.userModel.HouseId)
				{
					this.currentHouse = this.userModel.HouseId;
					if (this.currentHouse > 0)
					{
						this.cyclePlayerHouseLabel.text = this.gameModel.Get<HouseVO>(this.currentHouse).LocalizedName();
						this.cyclePlayerHouseLabel.gameObject.GetComponent<Localizedtk2dTextMesh>().keyValue = this.gameModel.Get<HouseVO>(this.currentHouse).Name;
						GameObject flags = GameObject.Find("Flags");
						if (flags != null)
						{
							flags.GetComponent<FlagsMediator>().SetHouse(this.currentHouse);
						}
					}
					else
					{
						this.cyclePlayerHouseLabel.text = Language.Get("WF_HOUSE_NAME_0");
						this.cyclePlayerHouseLabel.gameObject.GetComponent<Localizedtk2dTextMesh>().keyValue = "WF_HOUSE_NAME_0";
					}
				}
				// maxChars is set to the text length so the whole name fits.
				this.cyclePlayerHouseLabel.maxChars = this.cyclePlayerHouseLabel.text.Length;
			} else {
				this.CycleUserInfos.transform.parent = this.deactivatedUI.transform;
				this.UserInfos.gameObject.SetActive(true);
				this.playerNameText.text = this.userModel.DisplayName;
				this.playerLikesLabel.text = this.userModel.Likes.ToString();
				
				if (this.currentHouse != this.userModel.HouseId)
				{
					this.currentHouse = this.userModel.HouseId;
					if (this.currentHouse > 0)
					{
						this.playerHouseLabel.text = this.gameModel.Get<HouseVO>(this.currentHouse).LocalizedName();
						this.playerHouseLabel.gameObject.GetComponent<Localizedtk2dTextMesh>().keyValue = this.gameModel.Get<HouseVO>(this.currentHouse).Name;
						playerHouseIcon.SetSprite("house_" + this.currentHouse);

						GameObject flags = GameObject.Find("Flags");
						if (flags != null)
						{
							flags.GetComponent<FlagsMediator>().SetHouse(this.currentHouse);
						}
					}
					else
					{
						this.playerHouseLabel.text = Language.Get("WF_HOUSE_NAME_0");
						this.playerHouseLabel.gameObject.GetComponent<Localizedtk2dTextMesh>().keyValue = "WF_HOUSE_NAME_0";
					}
				}
				this.playerHouseLabel.maxChars = this.playerHouseLabel.text.Length;
			}
		}
		
		/// <summary>
		/// Updates the shield timer.
		/// </summary>
		public void UpdateShieldTimer() {
			// Seconds left on the shield. At 0 or below, the label switches to the
			// WF_GENERAL_UI_20 text and the timer stops.
			int remainingTime = this.userModel.Immunity - this.serverModel.UTCTime;
			if (remainingTime > 0) {
				this.shieldValueLabel.text = Utils.Utils.FormatTimeSpan(TimeSpan.FromSeconds(remainingTime));
			} else {
				this.shieldValueLabel.text = Language.Get("WF_GENERAL_UI_20");
				this.CancelInvoke("UpdateShieldTimer");
			}
		}
		
		/// <summary>
		/// Updates the cycle timer.
		/// </summary>
		private void UpdateCycleTimer() {
			// Also feeds the attack check in OnAttackClicked. After the timer stops at 0 or below,
			// the labels still update once more with the final value.
			this.cycleRemainingTime = this.serverModel.Cycle.EndTime - this.serverModel.UTCTime;
			TimeSpan remainingTimeSpan = TimeSpan.FromSeconds(this.cycleRemainingTime);
			if (this.cycleRemainingTime <= 0) {
				this.CancelInvoke("UpdateCycleTimer");
			}
			
			this.cycleDaysLabel.text = string.Format(Language.Get("WFC_GENERAL_UI_4"), remainingTimeSpan.Days);
			this.cycleTimerLabel.text = Utils.Utils.FormatTimeSpan(remainingTimeSpan, true);
			// Red from the attack-disable threshold down, yellow from the message threshold down,
			// white otherwise.
			if (this.cycleRemainingTime <= this.configModel.GameConfig.CycleDisableAttacksTimeBeforeEnd) {
				this.cycleTimerLabel.color = Color.red;
			} else if (this.cycleRemainingTime <= this.configModel.GameConfig.CycleMessageTimeBeforeEnd) {
				this.cycleTimerLabel.color = Color.yellow;
			} else {
				this.cycleTimerLabel.color = Color.white;
			}
		}

		/// <summary>
		/// Raises the account data change event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event arguments.</param>
		public void OnAccountDataChange(object sender, EventArgs e) {
			this.refreshView ();
		}

		/// <summary>
		/// Raises the immunity updated event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event arguments.</param>
		private void OnImmunityUpdated(object sender, EventArgs e) {
			if (this.shieldGauge != null) {
				HOTween.Kill(this.shieldGauge);
				this.shieldGauge.localScale = new Vector3(1,1,1);
				TweenParms operations = new TweenParms()
					.Prop("localScale", new Vector3(1.3f,1.3f,1))
					.Ease(EaseType.EaseInSine)
					.Loops(2, LoopType.Yoyo);
				HOTween.To(this.shieldGauge, 0.2f, operations);
			}
		}

		/// <summary>
		/// Raises the resource earned event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="args">Arguments.</param>
		private void OnResourceEarned(object sender, ResourceEventArgs args) {
			// Diamonds animate the parent of the amount label. Resources other than these four get
			// no sound and no pulse.
			Transform animatedObjectTransform = null;
			switch (args.Resource) {
			case Resource.Diamond:
				animatedObjectTransform = this.diamondAmountText.gameObject.transform.parent;
				SoundManager.i.PlaySound(SoundManager.i.sfx_increase_gem);
				break;
			case Resource.Gold:
				animatedObjectTransform = this.goldBar.gameObject.transform;
				SoundManager.i.PlaySound(SoundManager.i.sfx_increase_gold);
				break;
			case Resource.Food:
				animatedObjectTransform = this.foodBar.gameObject.transform;
				SoundManager.i.PlaySound(SoundManager.i.sfx_increase_food);
				break;
			case Resource.Mana:
				animatedObjectTransform = this.manaBar.gameObject.transform;
				SoundManager.i.PlaySound(SoundManager.i.sfx_increase_mana);
				break;
			default:
				break;
			}
			
			if (animatedObjectTransform != null) {
				HOTween.Kill(animatedObjectTransform);
				animatedObjectTransform.localScale = new Vector3(1,1,1);
				TweenParms operations = new TweenParms()
					.Prop("localScale", new Vector3(1.3f,1.3f,1))
					.Ease(EaseType.EaseInSine)
					.Loops(2, LoopType.Yoyo);
				HOTween.To(animatedObjectTransform, 0.2f, operations);
			}
		}
	}
}
