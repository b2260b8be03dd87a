/*
 * Runs a building's construction or upgrade countdown, shows its time label and progress bar, and
 * wires the shared building menu's cancel, hurry and upgrade buttons while the building is
 * selected. Start takes those buttons from the scene's BuildingMenu and, when the conditions hold,
 * schedules CheckState once a second to count constructionDuration down. StartConstruction sets
 * the countdown and claims a worker. Reaching zero, hurrying, or cancelling above level 0 finishes
 * through EndConstruction, which updates stats and visuals and releases the worker. Upgrade, hurry
 * and cancel each run a network command and continue in its Completed handler, which unsubscribes
 * itself; Enable adds button handlers that Disable must remove.
 */
using System;
using UnityEngine;
using DG.Gameplay;
using DG.Model;
using DG.VO;
using DG.Core;
using Zenrorel.Core;
using DG.Utils;
using DG.Gameplay.Items;
using Holoville.HOTween;
using DG.Commands.Net;
using DG.UI.Panels;
using DG.UI;
using DG.Gameplay.Items.Units;
using DG.Stats;
using DG.Gameplay.Items.BuildingComponent;

namespace DG.Gameplay.Items.BuildingComponent
{
	public class ConstructionComponent : DGBehaviour, IHideableComponent
	{
		/// <summary>
		/// Tint for visual step sprites when the level is 11 to 14; blackColor below is used from
		/// level 15 up.
		/// </summary>
		private UnityEngine.Color goldColor = new UnityEngine.Color (1f, 0.7058824f, 50f / 255f);
        private UnityEngine.Color blackColor = new UnityEngine.Color(92f/255f, 92f / 255f, 50f / 255f);

		public enum ConstructionState
		{
			Waiting,
			InProgress,
			Ready}

		;

		/// <summary>
		/// These come from the shared BuildingMenu, so every handler Enable attaches must be
		/// detached in Disable or it stays attached after another building is selected.
		/// </summary>
		private tk2dUIItem cancelButton;
		private tk2dUIItem hurryButton;
		private tk2dUIItem upgradeButton;
		private tk2dTextMesh hurryLabel;


		public GameObject constructionOverlay;

		public UnityEngine.Transform LabelPosition;
		public  tk2dTextMesh timeLabel;

		public GameObject[] visualSteps;

		/// <summary>
		/// Worker claimed by HasAvailableWorker in StartConstruction or Upgrade, and handed back
		/// through ReleaseWorker when construction ends, is hurried or is cancelled.
		/// </summary>
		private WorkerBehaviour affectedWorker;

		/// <summary>
		/// Remaining seconds, decremented once per CheckState tick; it is also the basis of the gem
		/// price through TimeToGems.
		/// </summary>
		public int constructionDuration { get ; private set; }

		public ConstructionState state;

		private   BuildingBehaviour buildingBehaviour;
		private StatsComponent statsComponent;
		private BuildingMainComponent mainComponent;

		private GemsPopupContentBehaviour buyResourcesContent;

		public tk2dUIProgressBar progressBar;
		private tk2dSprite hurrySprite;
		private tk2dSlicedSprite hurryBGSprite;

		/// <summary>
		/// Set by Enable and cleared by Disable, so EndConstruction knows whether to call
		/// mainComponent.Select again.
		/// </summary>
		private bool selected=false;
		
		private UnitModel unitModel;
		private UserModel userModel;
		private BattleModel battleModel;
		private ServerModel serverModel;

		/// <summary>
		/// Saved in OnShowBackComplete before the hurry icon is swapped for the gem icon; Disable
		/// restores it only when it is nonzero.
		/// </summary>
		public int originalHurrySpriteId { get; set; }
		

		private void Awake ()
		{
			unitModel = DataManager.Instance.Get<UnitModel> ();
			userModel = DataManager.Instance.Get<UserModel> ();
			battleModel = DataManager.Instance.Get<BattleModel> ();
			serverModel = DataManager.Instance.Get<ServerModel> ();
			buildingBehaviour = gameObject.GetComponent<BuildingBehaviour> ();
			statsComponent = gameObject.GetComponent<StatsComponent> ();
			mainComponent = gameObject.GetComponent<BuildingMainComponent> ();
		}

		private tk2dTextMesh cancelLabel;

		private void Start ()
		{
			var buildingMenu =  GameObject.Find ("BuildingMenu").GetComponent<BuildingMenu> ();
			upgradeButton = buildingMenu.upgradeButton;
			cancelButton = buildingMenu.cancelButton;
			hurryButton = buildingMenu.hurryButton;
			hurryLabel = buildingMenu.hurryLabel;
			hurrySprite = buildingMenu.hurrySprite;
			cancelLabel = buildingMenu.cancelLabel;
			hurryBGSprite = hurryButton.transform.Find ("ButtonGraphic").GetComponent<tk2dSlicedSprite> ();
		
			// Each building gets its own progress bar instance, hidden until the first tick that
			// has time left.
			progressBar = ((GameObject)Instantiate(Resources.Load("Prefabs/UI/ProgressBar/ConstructionProgressBar"))).GetComponent<tk2dUIProgressBar>();
			progressBar.Value=0;
			progressBar.gameObject.SetActive(false);

			LabelPosition = gameObject.GetComponent<InfoComponent>().LabelPosition;
			timeLabel.gameObject.SetActive (true);
			timeLabel.SortingOrder = 12000;
			timeLabel.text = string.Empty;

			// From here timeLabel refers to a new instance, so all later text and visibility
			// changes go to this label and not to the inspector-assigned one set up above.
			timeLabel = ((GameObject)Instantiate(Resources.Load("Prefabs/UI/Label/BuildingNameLabel"))).GetComponent<tk2dTextMesh>();
			timeLabel.text = string.Empty;
			timeLabel.SortingOrder = 12000;
			

			// Unity treats a missing Transform as false, so without a LabelPosition the label and
			// bar keep their instantiated placement.
			if (LabelPosition) {
				timeLabel.transform.parent = LabelPosition;
				timeLabel.transform.localPosition = new Vector3 (0,-140f, -10f);

				progressBar.transform.parent = LabelPosition;
				progressBar.transform.localPosition = new Vector3 (0f, -195f,-5f);
			}


			timeLabel.gameObject.SetActive (false);

			// Ticking is scheduled only here, for buildings owned by the local user or at level 0,
			// and only when battleModel.TargetUserId differs from the local user id; otherwise the
			// countdown never advances on this client.
			if (userModel.UserId == buildingBehaviour.StatsComponent.ownerId || buildingBehaviour.StatsComponent.level==0)
			{
				if (battleModel.TargetUserId!=userModel.UserId)
				{
					InvokeRepeating ("CheckState", 0f, 1f);
				}
			}
		}

		/// <summary>
		/// Called every second by InvokeRepeating and does nothing unless InProgress. When the
		/// count reaches 0 it finishes as an upgrade. Otherwise progress is 1 minus remaining over
		/// the level's ConstructionTime: 25 left of 100 gives 0.75.
		/// </summary>
		private void CheckState ()
		{

			if (state == ConstructionState.InProgress)
			{
				constructionDuration--;

				if (constructionDuration <= 0)
				{
					progressBar.Value=0;

					progressBar.gameObject.SetActive(false);
                    EndConstruction(true, false);
				}
				else
				{
					// In cycle mode the countdown text stays hidden but the progress bar is still
					// updated.
					if (!serverModel.IsCycle)
					{
						timeLabel.gameObject.SetActive(true);
						TimeSpan ts = TimeSpan.FromSeconds(constructionDuration);
						timeLabel.text = DG.Utils.Utils.FormatTimeSpan(ts);
					}

                    progressBar.gameObject.SetActive(true);
                    progressBar.Value = 1-(float)constructionDuration/(float)buildingBehaviour.BuildingData.Levels[buildingBehaviour.StatsComponent.level].ConstructionTime;
				}
			}

		}

		/// <summary>
		/// With upgrade true the building levels up. With cancel true the sound, tutorial step,
		/// message and level change are skipped, but the visuals are still reset and the worker is
		/// still released.
		/// </summary>
		private void EndConstruction (bool upgrade, bool cancel)
		{
			state = ConstructionState.Ready;
			constructionOverlay.gameObject.SetActive (false);
			timeLabel.text = string.Empty;
			timeLabel.gameObject.SetActive (false);
			progressBar.gameObject.SetActive(false);

			if (!cancel)
			{
				SoundManager.i.PlaySound(SoundManager.i.sfx_construction_complete);

				var userModel = DataManager.Instance.Get<UserModel>();

				// The tutorial is notified only while tutorial steps remain.
				if (userModel.TutorialSteps.Count>0)
				{
					ActionManager.i.UpgradeComplete(); 
				}

				if (upgrade)
				{
					// LevelUp runs before the message so the message shows the new level.
					statsComponent.LevelUp ();
					DataManager.Instance.Get<GameModel>().DisplayMessage(string.Format(Language.Get("WF_ALERT_POSITIVE_2"), buildingBehaviour.BuildingData.LocalizedName(), buildingBehaviour.StatsComponent.level), SystemMessageType.Positive);
				}
				else
				{
					SoundManager.i.PlaySound(SoundManager.i.sfx_construction_complete);
					DataManager.Instance.Get<GameModel>().DisplayMessage(string.Format(Language.Get("WF_ALERT_POSITIVE_1"), buildingBehaviour.BuildingData.LocalizedName()), SystemMessageType.Positive);
				}
			}

			// Runs after LevelUp so the step markers and main sprite match the new level.
			UpdateVisual ();
			buildingBehaviour.CheckUpgradeAvailable ();

			// A building that is still selected is selected again through mainComponent.Select, so
			// its menu is shown again after the state change.
			if (selected)
			{
				mainComponent.Select ();
			}

			unitModel.ReleaseWorker (affectedWorker);
		}

		public void Hide ()
		{
			DisableUpgradeSteps();
		}

		public void DisableUpgradeSteps()
		{
			// Objects with one step or none are left untouched, the same guard UpdateVisual uses.
			if (visualSteps.Length > 1)
			{
				foreach (var step in visualSteps)
				{
					step.SetActive (false);
				}
			}
		}

		private void UpdateVisual ()
		{
			// Level 1 to 10 is shifted down by one before taking modulo 5, and level 15 is forced
			// to 4 steps. So level 1 shows 0, level 3 shows 2, level 10 shows 4, level 11 shows 1
			// gold step, level 14 shows 4 gold steps and level 15 shows 4 black steps. Level 0
			// gives -1 and shows none.
			if (visualSteps.Length > 1)
			{
				statsComponent = gameObject.GetComponent<StatsComponent> ();

				foreach (var step in visualSteps)
				{
					step.SetActive (false);
				}

				int level = statsComponent.level;

				if (level<11)
				{
					level--;
				}

				int stepCount = level % 5;

				if (level == 15)
				{
					stepCount = 4;
				}

				if (stepCount != 0)
				{
					for (int i = 0; i < stepCount; i++)
					{
						visualSteps [i].SetActive (true);

						if (level>=11)
						{
                            UnityEngine.Color color;

							if (level < 15)
							{
								color = goldColor;
							}
							else
							{
								color = blackColor;
							}

							foreach (Transform child in visualSteps[i].transform)
							{
								child.gameObject.GetComponent<tk2dSprite>().color = color;
							}
						}
					}
				}

				// For each child whose name starts with MainSprite, the last character of the
				// current sprite name is replaced by a level number. It tries the current level
				// first, then lower ones, until SetSprite accepts a name: "tower3" at level 5
				// tries "tower5", then "tower4". Only one trailing character is removed.
				Transform assets = gameObject.transform.Find ("Assets");
				int count = assets.childCount;
				for (int i = 0; i < count; i++)
				{
					if ((assets.GetChild (i).name.StartsWith ("MainSprite")))
					{
						tk2dSprite spriteChild = assets.GetChild (i).gameObject.GetComponent<tk2dSprite> ();

						for (int j = statsComponent.level; j >= 1; j--)
						{
							string collectionName = spriteChild.CurrentSprite.name.Substring (0, spriteChild.CurrentSprite.name.Length - 1) + j;

							if (spriteChild.SetSprite (collectionName))
								break;
						}
					}
				}
			}
		}

		/// <summary>
		/// A duration of 0 or less makes the building Ready at once. For the local owner, outside
		/// the TargetUserId case, a free worker is required; with none, the state and overlay are
		/// left unchanged. Any other viewer just shows it InProgress without a worker.
		/// </summary>
		public void StartConstruction (int duration)
		{
			constructionDuration = duration;


			if (constructionDuration > 0)
			{
				if (userModel.UserId == buildingBehaviour.StatsComponent.ownerId && battleModel.TargetUserId!=userModel.UserId )
				{
					if (unitModel.HasAvailableWorker (out affectedWorker))
					{
						state = ConstructionState.InProgress;
						constructionOverlay.gameObject.SetActive (true);
						unitModel.UseWorker (affectedWorker, WorkerBehaviour.UnitAction.Build, buildingBehaviour);
					}
				}
				else
				{
					state = ConstructionState.InProgress;
					constructionOverlay.gameObject.SetActive (true);
				}
			}
			else
			{
				state = ConstructionState.Ready;
			}

			buildingBehaviour.CheckUpgradeAvailable ();
			UpdateVisual ();
		}

		/// <summary>
		/// Each call adds handlers again, so calls must alternate with Disable or clicks run twice.
		/// </summary>
		public void Enable ()
		{
			selected = true;

			if (state == ConstructionState.InProgress)
			{
				if (!serverModel.IsCycle)
				{
					cancelButton.gameObject.SetActive (true);
					cancelButton.OnClick += ShowCancelPopup;
					cancelLabel.text = Language.Get ("WF_GENERAL_BUTTON_5");
					cancelLabel.maxChars = cancelLabel.text.Length;

					hurryButton.gameObject.SetActive (true);
					hurryButton.OnClick += ShowHurryPopup;
					hurryLabel.text = string.Empty;
				}

				Color color = new Color (0/255f, 0 / 255f, 0 / 255f);
				hurryBGSprite.color = color;

				// Any running tween on the sprite is killed first, then the hurry background
				// pulses between black and dark green in an endless yoyo loop until Disable kills
				// it.
				HOTween.Kill(hurryBGSprite);
				TweenParms parms = new TweenParms();
				parms.Prop("color", new Color (0/255f, 0.15f, 0 / 255f));
				
				parms.Loops(-1, LoopType.Yoyo);
				HOTween.To (hurryBGSprite, 0.7f, parms);
			}

			// Level 0 buildings and buildings at maxLevel never show the upgrade button.
			if (state == ConstructionState.Ready && statsComponent.level < statsComponent.maxLevel && statsComponent.level>0)
			{
				upgradeButton.gameObject.SetActive (true);
				upgradeButton.OnClick += ShowUpgradePopup;
			}
		}

		public void Disable ()
		{
			selected = false;

			cancelButton.gameObject.SetActive (false);
			upgradeButton.gameObject.SetActive (false);
			hurryButton.gameObject.SetActive (false);
			
			cancelButton.OnClick -= ShowCancelPopup;
			hurryButton.OnClick -= ShowHurryPopup;
			// HurryUpConstruction is attached only after the hurry button has flipped, and
			// removing a delegate that isn't attached does nothing, so all three removals are done
			// unconditionally.
			hurryButton.OnClick -= HurryUpConstruction;
            upgradeButton.OnClick -= ShowUpgradePopup;

			HOTween.Kill(hurryBGSprite);
			Color color = new Color (0/255f, 0 / 255f, 0 / 255f);
			hurryBGSprite.color = color;

			if (originalHurrySpriteId!=0)
			{
				hurrySprite.SetSprite(originalHurrySpriteId);
			}
		}

		private void ShowUpgradePopup ()
		{
			GameObject popupContent = (GameObject)GameObject.Instantiate (Resources.Load ("Prefabs/Popups/BuildingUpgradePanel"));
			BuildingUpgradePanelBehaviour upgradePanel = popupContent.GetComponent<BuildingUpgradePanelBehaviour> ();
			upgradePanel.OnUpgrade += OnUpgradeButtonClick;

			// The popup preview uses the sprite of the child named Assets/MainSprite0.
			Transform imageBelow = gameObject.transform.Find ("Assets").Find ("MainSprite0");
			tk2dSprite sprite =  imageBelow .GetComponent<tk2dSprite> ();

			upgradePanel.setData (buildingBehaviour, statsComponent.level, sprite.spriteId);

			// The title shows level + 1, the level being upgraded to.
			string title =  string.Format (Language.Get ("WF_PANEL_TITLE_1"), buildingBehaviour.BuildingData.LocalizedName (), buildingBehaviour.StatsComponent.level + 1);
			PopupManager.Instance.ShowPopup ("LargePopup", PopupManager.PopupButton.Close, title, upgradePanel.gameObject);
		}

        /// <summary>
        /// Upgrades are gated on the first stronghold's level against requiredStrongholdLevel from
        /// this building's current level data: with 3 required and the stronghold at 2, only a
        /// negative message is shown. If that stronghold entry has no building, only buildings of
        /// category None can upgrade.
        /// </summary>
        private void OnUpgradeButtonClick()
        {
            var strongholds = DataManager.Instance.Get<MapModel>().BuildingsByCategory[BuildingCategory.Stronghold];
            BuildingBehaviour strongholdBehaviour = strongholds[0].Building;

            if (strongholdBehaviour!=null)
            {
                BuildingLevel buildingLevel = buildingBehaviour.BuildingData.Levels[buildingBehaviour.StatsComponent.level];

                if (strongholdBehaviour.StatsComponent.level >= buildingLevel.requiredStrongholdLevel)
                {
                    Upgrade();
                }
                else
                {
                    string format = Language.Get("WF_ALERT_NEGATIVE_3");
                    string strMessage =  string.Format(format, strongholdBehaviour.BuildingData.LocalizedName(), buildingLevel.requiredStrongholdLevel);
                    DataManager.Instance.Get<GameModel>().DisplayMessage(strMessage, SystemMessageType.Negative);
                }

                return;
            }
            else if (buildingBehaviour.BuildingData.Category == BuildingCategory.None)
            {
                Upgrade();
            }


        }

		/// <summary>
		/// HasEnoughResources returns an int: 1 runs the upgrade command, 0 opens the buy-resources
		/// popup, and any other value does nothing. With no free worker, the free-worker popup
		/// calls Upgrade again through OnWorkerFreed, which checks the worker and resources again.
		/// </summary>
		private void Upgrade ()
		{
			if (unitModel.HasAvailableWorker (out affectedWorker))
			{
				int hasEnoughResources = DataManager.Instance.Get<UserModel> ().HasEnoughResources (buildingBehaviour.BuildingData.Levels [buildingBehaviour.StatsComponent.level].Cost);
				if (hasEnoughResources == 1)
				{
					// Same command as BuyResourcesPopupClicked except that one passes true as its
					// last argument.
					BuildingUpgradeCommand command = new BuildingUpgradeCommand (buildingBehaviour.MapPositionComponent.NodeCoords.X, buildingBehaviour.MapPositionComponent.NodeCoords.Y, false, false);
					command.Completed += OnUpgradeComplete;
					command.Execute ();

					AnalyticsManager.i.LogBuildingLevelUp(buildingBehaviour.BuildingData.Prefab, (buildingBehaviour.StatsComponent.level + 1).ToString (),
						buildingBehaviour.BuildingData.Levels[buildingBehaviour.StatsComponent.level].ConstructionTime.ToString (),
						buildingBehaviour.BuildingData.Levels[buildingBehaviour.StatsComponent.level].Cost,
						AnalyticsManagerEvents.CITY_LevelUp_Building);

					// Closes the upgrade panel popup once the command has been sent.
					PopupManager.Instance.CloseButtonClicked ();
				}
				else if (hasEnoughResources == 0)
				{
					ShowBuyResourcesPopup ();
				}
			}
			else
			{
				FreeWorkerContentBehaviour popupContent = PopupHelper.DisplayFreeWorkerPopup("Upgrade").GetComponent<FreeWorkerContentBehaviour>();
				popupContent.OnClick += OnWorkerFreed;
			}
		}

		private void OnWorkerFreed ()
		{
			Upgrade ();
		}

		private void ShowBuyResourcesPopup ()
		{
			buyResourcesContent = ((GameObject)Instantiate (Resources.Load ("Prefabs/Popups/FinishNowContent"))).GetComponent<GemsPopupContentBehaviour> ();
            buyResourcesContent.ComputeMissingResources(buildingBehaviour.BuildingData.Levels [buildingBehaviour.StatsComponent.level].Cost, "UpgradeBuilding");
			buyResourcesContent.OnClick += BuyResourcesPopupClicked;
			
			PopupManager.Instance.ShowPopup ("LightPopup", PopupManager.PopupButton.Close, Language.Get("WF_POPUP_TITLE_6"), buyResourcesContent.gameObject);
		}

		private void BuyResourcesPopupClicked ()
		{
			BuildingUpgradeCommand command = new BuildingUpgradeCommand (buildingBehaviour.MapPositionComponent.NodeCoords.X, buildingBehaviour.MapPositionComponent.NodeCoords.Y, false, true);
			command.Completed += OnUpgradeComplete;
			command.Execute ();
		}

		/// <summary>
		/// The countdown starts with Levels[level].ConstructionTime before LevelUp, the same level
		/// entry that supplied the cost and that CheckState divides by.
		/// </summary>
		private void OnUpgradeComplete (object sender, System.EventArgs e)
		{
			((BuildingUpgradeCommand)sender).Completed -= OnUpgradeComplete;

			SoundManager.i.PlaySound(SoundManager.i.sfx_building_upgrade);

			StartConstruction (buildingBehaviour.BuildingData.Levels [statsComponent.level].ConstructionTime);
			mainComponent.Select ();
		}

		/// <summary>
		/// The first hurry click only flips the button to show the gem price; it removes itself so
		/// the next click reaches HurryUpConstruction instead.
		/// </summary>
		private void ShowHurryPopup ()
		{
			hurryButton.OnClick -= ShowHurryPopup;
			ShowHurryButtonBack ();
		}

		/// <summary>
		/// Shrinks the button's x scale to 0 in 0.12 s; OnShowBackComplete then changes its content
		/// and grows it back, giving a flip effect.
		/// </summary>
		private void ShowHurryButtonBack ()
		{
			TweenParms parms = new TweenParms ();
			parms.Prop ("localScale", new Vector3 (0, 1, hurryButton.gameObject.transform.localScale.z));
			parms.Ease (EaseType.EaseInSine);
			parms.OnComplete (OnShowBackComplete);
			HOTween.To(hurryButton.gameObject.transform, 0.12f, parms);
		}

		private void OnShowBackComplete (Holoville.HOTween.TweenEvent p_callbackData)
		{
			// The price shown is computed at flip time; HurryUp works out the price again from the
			// remaining time when clicked.
			hurryLabel.text = DG.Utils.Utils.TimeToGems (constructionDuration) + string.Empty; 
			originalHurrySpriteId = hurrySprite.spriteId;
			hurrySprite.SetSprite (DataManager.Instance.Get<ConfigModel> ().AppConfig.resourceIcons [(int)Resource.Diamond].spriteId);

			hurryButton.OnClick += HurryUpConstruction;

			TweenParms parms = new TweenParms ();
			parms.Prop ("localScale", new Vector3 (1, 1, hurryButton.gameObject.transform.localScale.z));
			parms.Ease (EaseType.EaseInSine);
			HOTween.To(hurryButton.gameObject.transform, 0.12f, parms);
		}

		/// <summary>
		/// Entry point for external callers that choose whether to reselect the building
		/// afterwards; the parameterless overload is the button handler and never reselects.
		/// </summary>
		public void HurryUpConstruction (bool doSelect)
		{
			selectAfterHurryUp = doSelect;
			HurryUp();
		}

		private bool selectAfterHurryUp;

		private void HurryUpConstruction ()
		{
			selectAfterHurryUp=false;
			HurryUp();
		}

		private void HurryUp ()
		{
			// The gem price goes in the first slot of a four-resource cost array with the other
			// resources at 0.
			int[] cost = new int[]{ DG.Utils.Utils.TimeToGems (constructionDuration), 0, 0, 0};
			if (DataManager.Instance.Get<UserModel> ().HasEnoughResources (cost) == 1)
			{
				SpeedUpBuildingUpgradeCommand command = new SpeedUpBuildingUpgradeCommand (buildingBehaviour.MapPositionComponent.NodeCoords.X, buildingBehaviour.MapPositionComponent.NodeCoords.Y);
				command.Completed += OnHurryComplete;
				command.Execute ();

				AnalyticsManager.i.LogGemsSpent ("HurryConstruction", cost [(int)Resource.Diamond]);
			}
			else
			{
				GameObject popupContent = (GameObject)GameObject.Instantiate (Resources.Load ("Prefabs/Popups/BuyGemsContent"));
				// The gap between held gems and the price is passed to the purchase popup: 30 held
				// against 50 needed gives 20.
				int diff = Mathf.Abs (DataManager.Instance.Get<UserModel> ().GetResource (Resource.Diamond) - cost [(int)Resource.Diamond]);
				popupContent.GetComponent<BuyGemsContentBehaviour> ().Init("Hurry building id: " + buildingBehaviour.BuildingData.id, diff);
				PopupManager.Instance.ShowPopup ("LightPopup", PopupManager.PopupButton.Close, Language.Get("WF_POPUP_TITLE_5"), popupContent);
			}
		}

		private void OnHurryComplete (object sender, System.EventArgs e)
		{
			((SpeedUpBuildingUpgradeCommand)sender).Completed -= OnHurryComplete;
			
            unitModel.ReleaseWorker (affectedWorker);

			// The gem deduction uses the remaining time at completion, taken before
			// EndConstruction.
			DataManager.Instance.Get<UserModel> ().UpdateResource (Resource.Diamond, -DG.Utils.Utils.TimeToGems (constructionDuration));
			EndConstruction (true, false);

			if (selectAfterHurryUp)
			{
				mainComponent.Select ();
			}
		}

		private void ShowCancelPopup ()
		{
			CancelConstructionContentBehaviour popupContent = ((GameObject)Instantiate (Resources.Load ("Prefabs/Popups/CancelConstructionContent"))).GetComponent<CancelConstructionContentBehaviour> ();
			popupContent.Init (buildingBehaviour);
			popupContent.OnClick += OnCancelClicked;

			PopupManager.Instance.ShowPopup ("LightPopup", PopupManager.PopupButton.Close, Language.Get ("WF_POPUP_TITLE_22"), popupContent.gameObject);
		}

		private void OnCancelClicked ()
		{
			CancelBuildingUpgradeCommand command = new CancelBuildingUpgradeCommand (buildingBehaviour.MapPositionComponent.NodeCoords.X, buildingBehaviour.MapPositionComponent.NodeCoords.Y);
			command.Completed += OnCancelComplete;
			command.Execute ();
		}

		/// <summary>
		/// At level 0 the building was never finished, so cancelling removes it: edit mode is
		/// exited, the building is marked Destroyed, detached from its block, dropped from both the
		/// None list and its own category list, and destroyed. Above level 0 it ends with the
		/// cancel flag, keeping its level.
		/// </summary>
		private void OnCancelComplete (object sender, System.EventArgs e)
		{
			((CancelBuildingUpgradeCommand)sender).Completed -= OnCancelComplete;

			if (statsComponent.level == 0)
			{
				mainComponent.UnSelect();
				DungeonGame.FSM.SendEvent ("OnEditModeExit");

				buildingBehaviour.State = BuildingBehaviour.BuildingState.Destroyed;
				Block block = DataManager.Instance.Get<MapModel> ().GetBlock (buildingBehaviour.MapPositionComponent.NodeCoords.X, buildingBehaviour.MapPositionComponent.NodeCoords.Y);
				block.DetachBuilding ();
				DataManager.Instance.Get<MapModel> ().BuildingsByCategory[BuildingCategory.None].Remove (block);
				DataManager.Instance.Get<MapModel> ().BuildingsByCategory[buildingBehaviour.BuildingData.Category].Remove (block);

				GameObject.Destroy (buildingBehaviour.gameObject);

				unitModel.ReleaseWorker (affectedWorker);
			}
			else
			{
				EndConstruction (false, true);
				mainComponent.Select ();
			}
		}
	}
}
