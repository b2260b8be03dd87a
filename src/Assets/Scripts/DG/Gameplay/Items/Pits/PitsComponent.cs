/*
 * Runs resource collection for one pit on the map. Init caches models and shared menu widgets,
 * creates a name label and a progress bar, and subscribes to resume and edit-mode events. Enable
 * and Disable show or hide the selection UI and attach or detach button handlers. A collect click
 * finds an idle worker and a path to a matching storage, then sends a collect command. On success,
 * StartCollect assigns the worker, registers with the storage and ticks UpdateCollectPool every
 * second until remainingCollectTime reaches zero. Init must run before any other member, because
 * every other method reads the fields it fills.
 */
using DG.Commands.Net;
using DG.Core;
using DG.DataStructures;
using DG.Gameplay.Items.Units;
using DG.Managers;
using DG.Model;
using DG.Stats;
using DG.UI;
using DG.Utils;
using DG.VO;
using Zenrorel.IO;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using PridaTor.AI.PathFinding;
using System;
using System.Linq;
using UnityEngine;

namespace DG.Gameplay.Items.Pits
{
	public class PitsComponent : DGBehaviour
	{

		public Transform LabelPosition;
		public tk2dTextMesh timeLabel;

		private BuildingMainComponent mainComponent;

		private tk2dUIItem hurryButton;
		private tk2dSprite hurrySprite;
		private tk2dTextMesh hurryLabel;

		private tk2dUIItem collectButton;
		private tk2dTextMesh collectLabel;

		private tk2dUIItem cancelButton;
		private tk2dTextMesh cancelLabel;

		private tk2dTextMesh buildingLabel;
		private tk2dTextMesh infoLabel;

		private WorkerBehaviour affectedWorker;

		/// <summary>
		/// Ready means idle. InProgress is set only by StartCollect and cleared only by
		/// StopCollecting.
		/// </summary>
		public CollectingState state;

		public enum CollectingState
		{
			Ready,
			InProgress
		}
		/// <summary>
		/// Set by SetWorkersCapacity and added to collectionRate. It stays 0 while there are no
		/// workers.
		/// </summary>
		private int workerCapacity;

		public PitBehaviour PitBehaviour { get; set; }

		public Path<INode> pitToStoragePath;
		public Path<INode> storageToPitPath;
		
		/// <summary>
		/// Set when a worker is reassigned after edit mode, so that the next UpdateCollectPool tick
		/// recomputes both paths before updating progress.
		/// </summary>
		private bool findPathNeeded;

		private UserModel userModel;
		private UnitModel unitModel;
		private GameModel gameModel;
		private MapModel mapModel;
		private ServerModel serverModel;
		/// <summary>
		/// Depends on path lengths from FindPaths and returns 0 while either path is null. The
		/// combined length is clamped to 25..150. For example, paths of 10 and 12 clamp to 25,
		/// giving 600 - 100 + capacity. Paths of 100 and 80 clamp to 150, giving 600 - 600 +
		/// capacity, which is the capacity alone.
		/// </summary>
		public float collectionRate
		{
			get 
			{
				if (pitToStoragePath != null && storageToPitPath != null) {
					float tDist = Mathf.Clamp (pitToStoragePath.Count + storageToPitPath.Count, 25, 150);
					float tResult = 600 - (tDist * 4f) + workerCapacity;
					return tResult;
				}
				return 0;
			}
		}
		public int remainingCollectTime {get; private set;}
		
		/// <summary>
		/// Needs scene objects named "BuildingMenu" and "InfoLabel", plus PitBehaviour and
		/// BuildingMainComponent on this object; otherwise a lookup returns null and the next
		/// access throws. The labels and bar are parented under LabelPosition only when it is set.
		/// The events subscribed at the end are removed in UnRegisterEvents.
		/// </summary>
		public void Init(int remainingTime)
		{
			userModel = DataManager.Instance.Get<UserModel>();
			unitModel = DataManager.Instance.Get<UnitModel>();
			gameModel = DataManager.Instance.Get<GameModel>();
			mapModel = DataManager.Instance.Get<MapModel>();
			serverModel = DataManager.Instance.Get<ServerModel>();

			PitBehaviour = gameObject.GetComponent<PitBehaviour>();
            mainComponent = gameObject.GetComponent<BuildingMainComponent>();
			
			BuildingMenu buildingMenu = GameObject.Find("BuildingMenu").GetComponent<BuildingMenu>();
			
			collectButton = buildingMenu.collectButton;
			collectLabel = buildingMenu.collectLabel;
			
			cancelButton = buildingMenu.cancelButton;
			cancelLabel = buildingMenu.cancelLabel;

			hurryButton = buildingMenu.hurryButton;
			hurryLabel = buildingMenu.hurryLabel;
			hurrySprite = buildingMenu.hurrySprite;

			infoLabel = GameObject.Find ("InfoLabel").GetComponent<tk2dTextMesh> ();
			
			buildingLabel = ((GameObject)Instantiate(Resources.Load("Prefabs/UI/Label/BuildingNameLabel"))).GetComponent<tk2dTextMesh>();
			buildingLabel.text = string.Empty;

			buildingLabel.gameObject.SetActive(false);

			progressBar = ((GameObject)Instantiate(Resources.Load("Prefabs/UI/ProgressBar/MineProgressBar"))).GetComponent<tk2dUIProgressBar>();
			progressBar.Value = 0f;
			progressBar.gameObject.SetActive(false);

			timeLabel.text = string.Empty;
			timeLabel.gameObject.SetActive(false);

			timeLabel.SortingOrder = 13100;

			if(LabelPosition)
			{
				buildingLabel.transform.parent = LabelPosition;
				buildingLabel.transform.localPosition = new Vector3(0,0,-10);

				timeLabel.transform.parent = LabelPosition;
				timeLabel.transform.localPosition = new Vector3(0,-200,-10);

				progressBar.transform.parent = LabelPosition;
				progressBar.transform.localPosition = new Vector3(0,-280,-5);

				// Picks the fill sprite for the pit's resource id whenever the config has any fill
				// entries.
				if(DataManager.Instance.Get<ConfigModel>().AppConfig.resourceFill.Length>0)
					progressBar.slicedSpriteBar.SetSprite(DataManager.Instance.Get<ConfigModel>().AppConfig.resourceFill[PitBehaviour.PitData.ResourceId].spriteId);
			}
			
			remainingCollectTime = remainingTime;

			SetWorkersCapacity();

			gameModel.ResumeCollect += OnResumecollect;
			mapModel.EnterEditMode += OnEnterEditMode;
			mapModel.ExitEditMode += OnExitEditMode;
		}

		/// <summary>
		/// Reads capacity from the first worker's level table, indexed by the level of the first
		/// collector house. It does nothing when there are no workers. It throws when workers exist
		/// but there is no collector house, or when the level is beyond the table.
		/// </summary>
		void SetWorkersCapacity()
		{
			var tWorkers = unitModel.Workers;
			if(tWorkers.Count > 0) {
				var tStorages = DataManager.Instance.Get<MapModel>().BuildingsByCategory[BuildingCategory.CollectorHouse];
				if(tStorages.Count > 0) {
					int collectorLevel = tStorages [0].Building.StatsComponent.level;

					if (tWorkers [0].UnitData.Levels.Length > collectorLevel) {
						workerCapacity = tWorkers [0].UnitData.Levels [collectorLevel].Capacity;
					} else {
						throw new Exception ("Worker level " + collectorLevel + " nor available");
					}
				} else {
					throw new Exception ("Collector house not found on map");
				}
			}
		}

		/// <summary>
		/// Restarts collection with known times only when the resource is below its maximum, a
		/// storage path exists and FindWorker succeeds. The two times are passed straight to
		/// StartCollect as start and end of collecting.
		/// </summary>
		public void CheckResumeCollect(int startConstructionTime, int endConstructionTime)
		{
			if(userModel.GetResource((Resource)PitBehaviour.PitData.ResourceId) < userModel.GetMaxResource((Resource)PitBehaviour.PitData.ResourceId))
			{
				if(FindPaths())
				{
					bool hasWorker = FindWorker();
					
					if(hasWorker)
					{
						StartCollect(startConstructionTime, endConstructionTime);
					}
				}
			}
		}

		private void OnResumecollect(object sender, EventArgs e)
		{
			ResumeCollect();
		}

		/// <summary>
		/// Shows the worker again. If that worker has gone idle while this pit is still collecting,
		/// it marks the paths for recomputation and puts the worker back on Collect.
		/// </summary>
		private void OnExitEditMode(object sender, System.EventArgs e)
		{ 
			
			if(affectedWorker != null)
			{
				affectedWorker.Show();

				if(affectedWorker.Action == WorkerBehaviour.UnitAction.None && state == CollectingState.InProgress)
				{
					findPathNeeded = true;

					unitModel.UseWorker(affectedWorker, WorkerBehaviour.UnitAction.Collect, this, false);
				}
			}
		}
		
		/// <summary>
		/// Hides only a worker that is currently collecting; others stay visible during edit mode.
		/// </summary>
		private void OnEnterEditMode(object sender, System.EventArgs e)
		{
			if(affectedWorker != null)
			{
				if(affectedWorker.Action == WorkerBehaviour.UnitAction.Collect)
				{
					affectedWorker.Hide();
				}
			}
		}
		
		/// <summary>
		/// Recomputes paths first, because the command carries the current total path length. The
		/// command is sent only while collecting.
		/// </summary>
		private void ResumeCollect()
		{
			FindPaths();

			if(state == CollectingState.InProgress)
			{
				int totalDist = pitToStoragePath.Count + storageToPitPath.Count;
				
				CollectPitCommand command = new CollectPitCommand(
					PitBehaviour.MapPositionComponent.NodeCoords.X, 
					PitBehaviour.MapPositionComponent.NodeCoords.Y,
					totalDist,
					OnCollectPitResumeCommandSuccess, null
					);
				command.Execute();
			}
		}


		
		/// <summary>
		/// A response without a pit ends collection locally through StopCollecting. No stop command
		/// is sent back.
		/// </summary>
		private void OnCollectPitResumeCommandSuccess(Zenrorel.Commands.CommandResponse response)
		{
			var responseData = StringSerializationAPI.Deserialize<CollectPitResponse>(response.OriginalData);

			if (responseData.Pit == null) {
				StopCollecting();
			}
		}

		private void OnPitDeselected()
		{
			if (mainComponent != null) {
				mainComponent.UnSelect ();
			}
		}

		public void OnStopCollect()
		{
			StopCollect (true, true);
		}

		/// <summary>
		/// Order matters: local state is cleared and the pit deselected before the optional backend
		/// stop, and reselect runs last so the selection is rebuilt with the Ready state.
		/// </summary>
		public void StopCollect(bool stopBackEnd, bool reselect)
		{
			StopCollecting();
			OnPitDeselected();

			if (stopBackEnd) {
				var command = new StopCollectPitCommand(
					this.PitBehaviour.MapPositionComponent.NodeCoords.X, 
					this.PitBehaviour.MapPositionComponent.NodeCoords.Y
				);
				command.Execute();
			}

			if (reselect) {
				mainComponent.Select ();
			}
		}
		
		/// <summary>
		/// Can be called when nothing is collecting. It cancels the tick, unregisters from the
		/// storage, resets state, releases the worker and hides the bar.
		/// </summary>
		private void StopCollecting()
		{
			CancelInvoke("UpdateCollectPool");

			if (storageComponent != null) {
				storageComponent.RemovePit(this);
			}
			
			state = CollectingState.Ready;
			if(affectedWorker) unitModel.ReleaseWorker(affectedWorker);
			affectedWorker = null;

			progressBar.gameObject.SetActive(false);

		}

		/// <summary>
		/// Uses the paths already computed by FindPaths. affectedWorker is overwritten only when an
		/// idle worker is found, so an earlier value survives otherwise. A zero rate shows a
		/// message naming the first building whose ResourceId matches the pit's resource and
		/// returns false. If no such building exists, it falls through to the final check, which
		/// also returns false. A full resource shows the storage message instead.
		/// </summary>
		private bool FindWorker()
		{
			OnPitDeselected();

			var tWorkers = unitModel.Workers;
			foreach (WorkerBehaviour tWorker in tWorkers)
			{
				if (tWorker.Action == WorkerBehaviour.UnitAction.None)
				{
					affectedWorker = tWorker;
					break;

				}
			}

			if (collectionRate == 0)
			{
				var tBuildingDict = gameModel.Get<BuildingVO>();
				foreach (var tBuilding in tBuildingDict)
				{
					if (((BuildingVO)tBuilding.Value).ResourceId == PitBehaviour.PitData.ResourceId)
					{
						var tMessage = string.Format(Language.Get("WF_ALERT_NEGATIVE_1"), ((BuildingVO)tBuilding.Value).LocalizedName());
						gameModel.DisplayMessage(tMessage, SystemMessageType.Negative);
						return false;
					}
				}
			}
			else if(userModel.GetResource((Resource)PitBehaviour.PitData.ResourceId) >= userModel.GetMaxResource((Resource)PitBehaviour.PitData.ResourceId))
			{
				var tMessage = string.Format(Language.Get("WF_ALERT_NEGATIVE_2"), storageComponent.buildingBehaviour.BuildingData.LocalizedName());
				gameModel.DisplayMessage(tMessage, SystemMessageType.Negative);
				return false;
			}

			if (affectedWorker != null  && collectionRate > 0)
			{
				return true;
			}

			return false;
		}
		
		private void OnCollectStart()
		{	
			ProcessCollectStart();
		}
		
		/// <summary>
		/// HasAvailableWorker fills affectedWorker through its out parameter. Without a worker, the
		/// free-worker popup is shown; freeing one calls back here to retry the whole start. The
		/// command failing also routes to that popup.
		/// </summary>
		private void ProcessCollectStart()
		{
			if(unitModel.HasAvailableWorker(out affectedWorker))
			{
				if(FindWorker())
				{
					AudioClip clip = null;

					switch(PitBehaviour.StatsComponent.resourceId) {
					case Resource.Gold:
						clip = SoundManager.i.sfx_mine_gold;
						break;
					case Resource.Food:
						clip = SoundManager.i.sfx_mine_food;
						break;
					case Resource.Mana:
						clip = SoundManager.i.sfx_mine_mana;
						break;
					default:
						clip = SoundManager.i.sfx_mine_gold;
						break;
					}


					SoundManager.i.PlaySound(clip);

					// The combined round-trip length goes to the server with the pit coordinates.
					int totalDist = pitToStoragePath.Count + storageToPitPath.Count;
					
					CollectPitCommand command = new CollectPitCommand(
						PitBehaviour.MapPositionComponent.NodeCoords.X, 
						PitBehaviour.MapPositionComponent.NodeCoords.Y,
						totalDist,
						OnCollectPitCommandSuccess,
						OnCollectPitResumeCommandError
						);
					command.Execute();
				}
			} else {
				OnCollectPitResumeCommandError (null);
			}
		}

		private void OnCollectPitResumeCommandError (string error)
		{
			GameObject tPopup = PopupHelper.DisplayFreeWorkerPopup ("Collect");
			var component = tPopup.GetComponent<FreeWorkerContentBehaviour>();
			// Each popup display adds another OnWorkerFreed subscription on the new popup's
			// component.
			component.OnClick += OnWorkerFreed;
		}

		private void OnWorkerFreed ()
		{
			ProcessCollectStart();
		}
		/// <summary>
		/// Unselecting before StartCollect and selecting afterwards rebuilds the menu from the
		/// InProgress state.
		/// </summary>
		private void OnCollectPitCommandSuccess(Zenrorel.Commands.CommandResponse response)
		{
			AnalyticsManager.i.LogResource(AnalyticsManagerEvents.CITY_Collect_Pit,PitBehaviour.PitData);

			var responseData = StringSerializationAPI.Deserialize<CollectPitResponse>(response.OriginalData);

			if (responseData.Pit != null) {
				mainComponent.UnSelect();
				StartCollect(responseData.Pit.StartCollectingTime, responseData.Pit.EndCollectingTime);
				mainComponent.Select();
			}
		}

		/// <summary>
		/// Every guard must hold, so a busy worker, a zero rate or an end time of 0 leaves the pit
		/// Ready. The remaining time is measured against server time: an end of 1000 at server UTC
		/// 940 gives 60. The first tick fires almost immediately.
		/// </summary>
		private void StartCollect(int startCollectingTime, int endCollectingTime)
		{
			if (affectedWorker != null && affectedWorker.Action == WorkerBehaviour.UnitAction.None && collectionRate > 0 && endCollectingTime > 0)
			{
				this.startCollectingTime = startCollectingTime;
				remainingCollectTime = (endCollectingTime - serverModel.UTCTime);
				totalCollectingTime = this.PitBehaviour.PitData.Time;
				
				state = CollectingState.InProgress;

				unitModel.UseWorker(affectedWorker, WorkerBehaviour.UnitAction.Collect,this);

				storageComponent.AddPit(this);

				InvokeRepeating("UpdateCollectPool", .001f, collectionUpdateDelay);
			}
		}

		/// <summary>
		/// UpdateMiningProgress subtracts 1 per tick, so the countdown matches seconds only while
		/// this stays 1.
		/// </summary>
		private int collectionUpdateDelay = 1;
		private int totalCollectingTime;
		private int startCollectingTime;

		private tk2dUIProgressBar progressBar;
		private StorageComponent storageComponent;

		
		private void UpdateCollectPool()
		{
			if (findPathNeeded) {
				FindPaths ();
				findPathNeeded = false;
			}

			UpdateMiningProgress ();

		}

		/// <summary>
		/// Clears storageComponent, then takes the first Storage block whose resource matches the
		/// pit and whose level is above 0. Paths are computed in both directions. With no match,
		/// both paths become null, collectionRate drops to 0, and the method returns false.
		/// </summary>
		private bool FindPaths()
		{
			MapModel mapModel = DataManager.Instance.Get<MapModel>();
			MapPositionComponent tPosition = PitBehaviour.MapPositionComponent;
			Block tPitBlock = mapModel.GetBlock(tPosition.NodeCoords.X, tPosition.NodeCoords.Y);
			Block tResultBlock = null;

			storageComponent = null;

			// find storage to drop collected resources
			var tStorages = mapModel.BuildingsByCategory[BuildingCategory.Storage];
			foreach(var tStorage in tStorages) {
				if (tStorage.Building.StatsComponent.resourceId == PitBehaviour.StatsComponent.resourceId && tStorage.Building.StatsComponent.level > 0) {
					tResultBlock = tStorage;
					storageComponent = tStorage.Building.gameObject.GetComponent<StorageComponent>();
					break;
				}
			}

			if (tResultBlock != null) {
				pitToStoragePath = PathFinderManager.Instance.FindPath(tPitBlock, tResultBlock, true);
				storageToPitPath = PathFinderManager.Instance.FindPath(tResultBlock, tPitBlock, true);
			}
			
			if (tResultBlock == null) {
				pitToStoragePath = null;
				storageToPitPath = null;
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// Counts down one unit per call while collecting. The bar shows the fraction done: a total
		/// of 3600 with 900 left gives 0.75. Reaching zero or below stops collection. The bar's
		/// visibility follows state on every call.
		/// </summary>
		private void UpdateMiningProgress()
		{

			if (collectionRate > 0 && state == CollectingState.InProgress)
			{
				timeLabel.gameObject.SetActive(true);

				remainingCollectTime--;

				TimeSpan t = TimeSpan.FromSeconds(remainingCollectTime);

				timeLabel.text = t.FormatTimeSpan();

				progressBar.Value = 1-(float)remainingCollectTime/(float)totalCollectingTime;

				if (remainingCollectTime <= 0)
				{
					StopCollecting();
				}
			}
			progressBar.gameObject.SetActive(state == CollectingState.InProgress);
		}

		/// <summary>
		/// Recomputes capacity and paths first, so the rate shown in the info label is current.
		/// Handlers are added with +=, so each Enable must be matched by a Disable or clicks fire
		/// several handlers.
		/// </summary>
		public void Enable()

		{
			SoundManager.i.PlaySound(SoundManager.i.sfx_button_general);

			SetWorkersCapacity();
			FindPaths();
			
			string data = PitBehaviour.PitData.LocalizedName() + "\n(" + Language.Get("WF_STAT_NAME_1") + " " +PitBehaviour.PitData.Type + ")";
			string infodata = PitBehaviour.PitData.LocalizedName() +" ("+ ((int)collectionRate).FormatPrice()+"/h)";
			
			buildingLabel.text = data;
			infoLabel.text = infodata;

			var t = TimeSpan.FromSeconds(remainingCollectTime);
			timeLabel.text = t.FormatTimeSpan();
			
			timeLabel.gameObject.SetActive(true);
			buildingLabel.gameObject.SetActive(true);
			
			// While Ready, this only hides the progress bar, since the countdown branch needs
			// InProgress.
			if(state == CollectingState.Ready)
			{
				UpdateMiningProgress();
			}
			
			if(state == CollectingState.Ready)
			{
				collectButton.gameObject.SetActive(true);
				collectButton.OnClick += OnCollectStart;

				// The label depends on whether the stored remaining time is at least the pit's
				// full collecting time.
				if(remainingCollectTime >= PitBehaviour.PitData.Time)
				{
					collectLabel.text = Language.Get("WF_GENERAL_BUTTON_54");
				}
				else
				{
					collectLabel.text = Language.Get("WF_GENERAL_BUTTON_84");
				}
				collectLabel.maxChars = collectLabel.text.Length;
			}
			
			if(state == CollectingState.InProgress)
			{
				// Hurry is offered only above stronghold level 1. Cancel is always offered while
				// collecting.
				if (userModel.StrongholdLevel > 1)
				{
					hurryButton.gameObject.SetActive(true);
					hurryButton.OnClick += OnHurry;
					hurryLabel.text = string.Empty;
				}
				
				cancelButton.gameObject.SetActive(true);
				cancelButton.OnClick += OnStopCollect;
				
				cancelLabel.text = Language.Get("WF_GENERAL_BUTTON_72");
				cancelLabel.maxChars = cancelLabel.text.Length;
			}

		}
		
		public int originalHurrySpriteId { get; set; }
		
		/// <summary>
		/// The first click only flips the button to show the gem price. A second click, now wired
		/// to HurryUpPit, pays.
		/// </summary>
		private void OnHurry()
		{
			hurryButton.OnClick -= OnHurry;
			
			ShowHurryButtonBack();
		}
		
		/// <summary>
		/// Squeezes the button's x scale to 0 over 0.12 s; OnShowBackComplete then swaps its face
		/// and scales it back.
		/// </summary>
		private void ShowHurryButtonBack()
		{
			TweenParms parms = new TweenParms();
			parms.Prop("localScale", new Vector3(0, 1, hurryButton.gameObject.transform.localScale.z));
			parms.Ease(EaseType.EaseInSine);
			parms.OnComplete( OnShowBackComplete );
			
			HOTween.To(hurryButton.gameObject.transform, 0.12f, parms);
		}
		
		/// <summary>
		/// Keeps the previous sprite id so Disable can restore the button face.
		/// </summary>
		private void OnShowBackComplete(TweenEvent p_callbackData)
		{
			hurryLabel.text = remainingCollectTime.TimeToGems() + string.Empty;
			
			originalHurrySpriteId = hurrySprite.spriteId;
			
			hurrySprite.SetSprite(DataManager.Instance.Get<ConfigModel>().AppConfig.resourceIcons[(int)Resource.Diamond].spriteId);
			
			hurryButton.OnClick += HurryUpPit;
			
			TweenParms parms = new TweenParms();
			parms.Prop("localScale", new Vector3(1, 1, hurryButton.gameObject.transform.localScale.z));
			parms.Ease(EaseType.EaseInSine);
			
			HOTween.To(hurryButton.gameObject.transform, 0.12f, parms);
		}
		
		private void HurryUpPit()
		{
			// The gem cost goes at index 0 and is read back through (int)Resource.Diamond. A
			// result of 1 from HasEnoughResources is treated as affordable.
			int[] iCosts = new[] { remainingCollectTime.TimeToGems(), 0, 0 ,0};
			int iEnoughResult = DataManager.Instance.Get<UserModel>().HasEnoughResources(iCosts);

			if (iEnoughResult == 1)
			{
				int totalDist = pitToStoragePath.Count + storageToPitPath.Count;

				SpeedUpPitCommand command = new SpeedUpPitCommand(
					PitBehaviour.MapPositionComponent.NodeCoords.X, 
					PitBehaviour.MapPositionComponent.NodeCoords.Y,
					totalDist
					);
				command.Execute();

				// Collection is not stopped locally here; only the command is sent and the storage
				// collect icon shown.
				storageComponent.ShowCollectIcon();

				AnalyticsManager.i.LogGemsSpent("HurryPit",iCosts[(int)Resource.Diamond]);

			}
			else
			{
				var content = (GameObject) Instantiate(Resources.Load("Prefabs/Popups/BuyGemsContent"));
				
				// Missing gems is the absolute difference: 5 owned against a cost of 12 gives 7.
				var gemsMissing = Mathf.Abs(DataManager.Instance.Get<UserModel>().GetResource(Resource.Diamond) - iCosts[(int)Resource.Diamond]);

				content.GetComponent<BuyGemsContentBehaviour>().Init("Hurry pit id: " + PitBehaviour.PitData.id, gemsMissing);
				PopupManager.Instance.ShowPopup("LightPopup", 
				                                PopupManager.PopupButton.Close, 
				                                Language.Get("WF_POPUP_TITLE_5"), 
				                                content);
			}
		}

		/// <summary>
		/// While collecting, the time label and the bar stay visible, so the countdown remains on
		/// screen after deselection. All four handlers are removed whether or not they were added.
		/// An id of 0 is taken to mean the sprite was never swapped.
		/// </summary>
		public void Disable()
		{
			if(state == CollectingState.Ready)
			{
				timeLabel.gameObject.SetActive(false);
			}
			
			if(buildingLabel != null)
			{
				buildingLabel.text = string.Empty;
				buildingLabel.gameObject.SetActive(false);
			}
			
			if(infoLabel != null)
			{
				infoLabel.text = string.Empty;
			}
			
			if(state == CollectingState.Ready)
			{
				progressBar.gameObject.SetActive(false);
			}
			
			cancelButton.gameObject.SetActive(false);
			collectButton.gameObject.SetActive(false);
			hurryButton.gameObject.SetActive(false);

			hurryButton.OnClick -= HurryUpPit;
			hurryButton.OnClick -= OnHurry;
			cancelButton.OnClick -= OnStopCollect;
			collectButton.OnClick -= OnCollectStart;
			
			if (originalHurrySpriteId != 0)
			{
				hurrySprite.SetSprite(originalHurrySpriteId);
			}
		}

		void OnDestroy()
		{
			UnRegisterEvents();
		}

		/// <summary>
		/// The model checks skip unsubscribing when Init never fetched the models.
		/// </summary>
		void UnRegisterEvents()
		{
			if(gameModel) gameModel.ResumeCollect -= OnResumecollect;
			
			if(mapModel) {
				mapModel.EnterEditMode -= OnEnterEditMode;
				mapModel.ExitEditMode -= OnExitEditMode;
			}
		}

		/// <summary>
		/// Unselects, stops collection and unsubscribes before fading the pit sprite to transparent
		/// over 1.2 s.
		/// </summary>
		public void Destroy()
		{
			mainComponent.UnSelect();
			
			StopCollecting();

			UnRegisterEvents();

			
			TweenParms parms = new TweenParms();
			parms.Prop("color", new Color(1,1,1,0));
			parms.Ease(EaseType.EaseInOutSine);			
			parms.OnComplete(FadeOutComplete );			
			HOTween.To(PitBehaviour.sprite, 1.2f, parms);
		}

		private void FadeOutComplete()
		{
			// Calls Unity's Object.Destroy, not this class's parameterless Destroy.
			Destroy(gameObject);
		}
	}
}
