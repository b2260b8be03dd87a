/*
 * Runs the troop-training queue of one building and keeps its on-map timer, progress bar and unit
 * icon in step with it. The queue holds one TroopTraining entry per unit id, and each entry's
 * Queue array has one element per troop still to train. Start caches the sibling components, sums
 * the housing space of units already at the building's main block, and then calls TrainTroops once
 * a second. Each tick counts down the head troop, recomputes the totals and spawns the troop
 * through MapModel when its countdown ends. FinishTraining instead sends a speed-up command, and
 * when it completes every queued troop is spawned at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Core;
using DG.DataStructures;
using DG.Model;
using DG.VO;
using DG.Stats;
using Assets.Scripts.Gameplay.Items.BuildingComponent;
using DG.UI;
using DG.UI.Panels;
using DG.Commands.Net;
using DG.Commands;
using DG.Utils;
using Zenrorel;
using Zenrorel.Core;
using DG.Gameplay.Items.BuildingComponent;
using PridaTor.AI.PathFinding;
using PridaTor.Utils;

namespace DG.Gameplay {
[RequireComponent(typeof(BuildingMainComponent))]
public class TrainComponent : DGBehaviour {

	#region Events
	/// <summary>
	/// Raised after a troop is spawned by the countdown, and after the speed-up spawns the whole
	/// queue.
	/// </summary>
	public event EventHandler UnitTrainngComplete;
	public void OnUnitTrainngComplete () {
		if (UnitTrainngComplete != null) {
			UnitTrainngComplete(this, EventArgs.Empty);
		}
	}
	#endregion
	
	public tk2dSprite unitIcon;
	public  BuildingBehaviour buildingBehaviour;
	
	private tk2dUIItem trainButton;
	private Items.BuildingComponent.ConstructionComponent constructionComponent;
	/// <summary>
	/// Ordered by when each unit type was first queued. Only queue[0] counts down, so a type added
	/// later waits behind every earlier type, even if more of an earlier type are added afterwards.
	/// </summary>
	public List<TroopTraining> queue = new List<TroopTraining>();
	
	private Block mainBlock;
	/// <summary>
	/// Housing space of the units already placed at mainBlock; it grows by one unit's HousingSpace
	/// each time a queued troop spawns.
	/// </summary>
	private int originalUnitsSize;
	/// <summary>
	/// originalUnitsSize plus the housing space of everything still queued, recomputed every tick
	/// while the queue is not empty.
	/// </summary>
	public int actualUnitsSize;
	public float currentBuildProgress;

	/// <summary>
	/// Holds the total from the previous tick because it is copied before the total is recomputed,
	/// so it trails totalTrainingTime by one second.
	/// </summary>
	public int remainingTrainingTime { get; private set; }
	public int totalTrainingTime;
	/// <summary>
	/// Seconds left for the troop at the head of the queue. It is set when the first troop is
	/// queued and again after each spawn.
	/// </summary>
	public int currentTroopRemainingTime;
	public int troopTrainingTime;
	
	private MapModel mapModel;
	
	private void Start() {
		constructionComponent = gameObject.GetComponent<Items.BuildingComponent.ConstructionComponent>();
		buildingBehaviour = gameObject.GetComponent<BuildingBehaviour>();
		trainButton = GameObject.Find("BuildingMenu").GetComponent<BuildingMenu>().trainButton;

		mapModel = Core.DataManager.Instance.Get<MapModel>();

		ComputeOriginalUnitsSize();
		
		// The first call happens at once and later calls follow every second, so each call is one
		// second of training.
		InvokeRepeating("TrainTroops", 0.0f, 1);
	}
	
	private void ShowTrainPanel () {
		GameObject container = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Popups/BastionProduceTroopsPanel"));
		container.GetComponent<BastionProduceTroopsPanelBehaviour>().x = buildingBehaviour.MapPositionComponent.NodeCoords.X;
		container.GetComponent<BastionProduceTroopsPanelBehaviour>().y = buildingBehaviour.MapPositionComponent.NodeCoords.Y;
		container.GetComponent<BastionProduceTroopsPanelBehaviour>().init(this);

		Singleton<PopupManager>.Instance.ShowPopup("LargePopup", PopupManager.PopupButton.Close, Language.Get("WF_GENERAL_BUTTON_2"), container);
	}
	
	/// <summary>
	/// Worked example: two troops of a 20-second unit followed by one 60-second unit, with the head
	/// countdown going from 15 to 14. The raw total is 20*2 + 60 = 100. Subtracting the head's
	/// elapsed time (20 - 14 = 6) gives 94 seconds left in all.
	/// </summary>
	void TrainTroops () {
		remainingTrainingTime = totalTrainingTime;


		if (queue != null && queue.Count > 0) {
			actualUnitsSize = originalUnitsSize;
			// The countdown is decremented before the totals are built, so the elapsed-time
			// correction below already includes this second.
			currentTroopRemainingTime--;
			totalTrainingTime = 0;

			foreach (TroopTraining troopTraining in queue) {
				UnitVO unitVO = Singleton<DataManager>.Instance.Get<GameModel>().Get<UnitVO>(troopTraining.UnitId);
				int trainingTime = unitVO.Levels[0].TrainingTime;
				totalTrainingTime += trainingTime * troopTraining.Queue.Length;
				actualUnitsSize += unitVO.HousingSpace * troopTraining.Queue.Length;
			}

			troopTrainingTime = Singleton<DataManager>.Instance.Get<GameModel>().Get<UnitVO>(queue[0].UnitId).Levels[0].TrainingTime;
			// Removes the part of the head troop that has already trained. Without this, the total
			// would only drop when a whole troop finished.
			totalTrainingTime -=  (troopTrainingTime - currentTroopRemainingTime);
			
			// Can be below zero when the head duration is 0 or 1; either way the head troop spawns
			// on this tick.
			if (currentTroopRemainingTime <= 0) {
				SoundManager.i.PlaySound(SoundManager.i.sfx_troop_complete);

				UnitVO troopFirstInQueueVO = Singleton<DataManager>.Instance.Get<GameModel>().Get<UnitVO>(queue[0].UnitId);
				// The new troop is added and we forget the current spawning time
				mapModel.AddTroop(mainBlock, troopFirstInQueueVO.id, Singleton<DataManager>.Instance.Get<UserModel>().UserId, false, false);

				originalUnitsSize += troopFirstInQueueVO.HousingSpace;
				
				// Every element of one entry's array describes the same unit type, so dropping the
				// last element removes one troop of that type.
				TroopQueue[] tmp = queue[0].Queue;
				Array.Resize<TroopQueue>(ref tmp, tmp.Length - 1);

				// Remove troop from the queue if the queue is empty
				if (tmp.Length <= 0) {
					queue.Remove(queue[0]);
				} else {
					queue[0].Queue = tmp;
				}
				
				// The countdown is only reset while troops remain. If the queue is now empty,
				// AddTroopToQueue sets it again when the next troop is queued.
				if (queue.Count > 0) {
					currentTroopRemainingTime = Singleton<DataManager>.Instance.Get<GameModel>().Get<UnitVO>(queue[0].UnitId).Levels[0].TrainingTime;
				}
				
				// Tell to everybody we added a unit
				OnUnitTrainngComplete();
			}
			
			// The building's timer UI is used for training only while the building is Ready; in
			// other states the icon is hidden and the label and bar are left alone.
			if (constructionComponent.state == Items.BuildingComponent.ConstructionComponent.ConstructionState.Ready) {
				
				if (queue.Count > 0) {
					UnitVO troopFirstInQueueVO = Singleton<DataManager>.Instance.Get<GameModel>().Get<UnitVO>(queue[0].UnitId);
					
					constructionComponent.timeLabel.gameObject.SetActive(true);
					
					constructionComponent.timeLabel.text = Utils.Utils.FormatTimeSpan(TimeSpan.FromSeconds(currentTroopRemainingTime));

					constructionComponent.progressBar.gameObject.SetActive(true);
					// Example: a 20-second unit with 14 seconds left shows 1 - 14/20 = 0.3 of the
					// bar filled.
					constructionComponent.progressBar.Value = 1 - (float)currentTroopRemainingTime / (float)troopFirstInQueueVO.Levels[0].TrainingTime;
					
					unitIcon.gameObject.SetActive(true);
					unitIcon.SetSprite (troopFirstInQueueVO.IconName);
				} else {
					constructionComponent.timeLabel.gameObject.SetActive(false);
					constructionComponent.progressBar.gameObject.SetActive(false);
					unitIcon.gameObject.SetActive(false);
				}

				
			} else {
				unitIcon.gameObject.SetActive(false);
			}
		} else {
			totalTrainingTime = 0;
			if (constructionComponent.state == Items.BuildingComponent.ConstructionComponent.ConstructionState.Ready) {
				constructionComponent.timeLabel.gameObject.SetActive(false);
				constructionComponent.progressBar.gameObject.SetActive(false);
			}
			unitIcon.gameObject.SetActive(false);
		}
	}
	
	
	/// <summary>
	/// Does nothing unless construction is Ready. It hooks ShowTrainPanel onto the menu's shared
	/// train button, so each Enable call needs a matching Disable or the panel handler is added
	/// again.
	/// </summary>
	public void Enable () {
		if (constructionComponent.state == Items.BuildingComponent.ConstructionComponent.ConstructionState.Ready) {
			trainButton.gameObject.SetActive(true);
			trainButton.OnClick += ShowTrainPanel;
			ComputeOriginalUnitsSize();
		}
	}
	
	
	/// <summary>
	/// Rebuilds originalUnitsSize and mainBlock from the units spawned at this building. It also
	/// returns how many of each UnitVO are present. The example result is two archers and one
	/// giant: archer maps to 2 and giant maps to 1.
	/// </summary>
	public IDictionary<UnitVO, int> ComputeOriginalUnitsSize () {
		originalUnitsSize = 0;
		mainBlock = mapModel.GetMainBlock(buildingBehaviour.MapPositionComponent.NodeCoords.X, buildingBehaviour.MapPositionComponent.NodeCoords.Y);
		List<UnitBehaviour> troops = mainBlock.GetAllUnitsOfSpawnBlock(mainBlock);
		IDictionary<UnitVO, int> unitCounts;
		unitCounts = new Dictionary<UnitVO, int>();
		
		foreach (UnitBehaviour item in troops) {
			originalUnitsSize += item.UnitData.HousingSpace;	
			
			if (!unitCounts.ContainsKey(item.UnitData)) {
				unitCounts.Add(item.UnitData, 1);
			} else {
				unitCounts[item.UnitData]++;
			}
		}       
		
		actualUnitsSize = originalUnitsSize;
		return unitCounts;
	}
	
	public void Disable () {
		trainButton.gameObject.SetActive(false);
		trainButton.OnClick -= ShowTrainPanel;
	}
	
	private void HurryUpTraining () {
		SpeedUpTroopsCommand command = new SpeedUpTroopsCommand(buildingBehaviour.MapPositionComponent.NodeCoords.X, buildingBehaviour.MapPositionComponent.NodeCoords.Y);
		command.Completed += OnHurryComplete;
		command.Execute();
	}
	
	/// <summary>
	/// The handler unsubscribes itself first, so each command triggers the bulk spawn only once.
	/// </summary>
	private void OnHurryComplete (object sender, System.EventArgs e) {
		((SpeedUpTroopsCommand)sender).Completed -= OnHurryComplete;
		
		SoundManager.i.PlaySound(SoundManager.i.sfx_troop_complete);

		// i and k hold the counts before either loop runs. Nothing in the loop bodies changes the
		// queue; it is cleared only after every troop has been spawned.
		for (int i = queue.Count, j = 0; j < i; j++) {
			for (int k = queue[j].Queue.Length, l = 0; l < k; l++) {
				UnitVO troopFirstInQueueVO = Singleton<DataManager>.Instance.Get<GameModel>().Get<UnitVO>(queue[j].UnitId);
				mapModel.AddTroop(mainBlock, troopFirstInQueueVO.id, Singleton<DataManager>.Instance.Get<UserModel>().UserId, false, false);
				originalUnitsSize += troopFirstInQueueVO.HousingSpace;
			}
		}
		
		queue.Clear();
		OnUnitTrainngComplete();
	}
	
	public void FinishTraining () {
		HurryUpTraining();
	}
	
	private int[] missingResources;
	private int unitToTrainId;
	
	/// <summary>
	/// Closes the open popup and offers to cover the missing cost with gems. The unit id and gem
	/// amount are kept so BuyResourcesPopupClicked can act on them later.
	/// </summary>
	public void ShowResourcesPopup (int id, int[] cost) {
		unitToTrainId = id;
		Singleton<PopupManager>.Instance.CloseButtonClicked();
		GemsPopupContentBehaviour content = ((GameObject) UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Popups/FinishNowContent"))).GetComponent<GemsPopupContentBehaviour>();
		content.ComputeMissingResources(cost, "TrainTroop");
		content.OnClick += BuyResourcesPopupClicked;
		content.OnClose += OnMoreResourcesClosed;
		// Only the first slot carries a cost, the gems needed, and the other three are zero. This
		// array is later passed to DecreaseResources.
		missingResources = new int[]{content.requieredGems,0,0,0};
		Singleton<PopupManager>.Instance.ShowPopup("LightPopup", PopupManager.PopupButton.Close, Language.Get("WF_POPUP_TITLE_6"), content.gameObject);
	}
	
	private void OnMoreResourcesClosed () {
		ShowTrainPanel();
	}
	
	/// <summary>
	/// Sends the train command for a single troop and updates the local queue and housing total
	/// without waiting for the command. It then deducts the stored gem cost and reopens the
	/// training panel.
	/// </summary>
	private void BuyResourcesPopupClicked () {
		UnitVO unitToAdd = Singleton<DataManager>.Instance.Get<GameModel>().Get<UnitVO>(unitToTrainId);
		
		TrainTroopsCommand command = new TrainTroopsCommand(buildingBehaviour.MapPositionComponent.NodeCoords.X, buildingBehaviour.MapPositionComponent.NodeCoords.Y, unitToTrainId, 1, true);
		command.Execute();

        AnalyticsManager.i.LogTroop(AnalyticsManagerEvents.CITY_Produce_Troop, unitToAdd, buildingBehaviour.StatsComponent.level.ToString());

        actualUnitsSize += unitToAdd.HousingSpace;
		AddTroopToQueue(unitToTrainId);

		DataManager.Instance.Get<UserModel>().DecreaseResources(missingResources);
		
		ShowTrainPanel();
	}

	/// <summary>
	/// Appends one troop of the unit type to its existing entry, or adds a new entry at the end if
	/// that type is not yet queued.
	/// </summary>
	public void AddTroopToQueue (int unitId) {
		UnitVO unitToAdd = Singleton<DataManager>.Instance.Get<GameModel>().Get<UnitVO>(unitId);
		
		bool unitTypeInQueue = false;
		
		// Starts the countdown only when nothing is queued, so adding troops never resets the
		// timer of a troop already in training.
		if (queue.Count == 0){
			currentTroopRemainingTime = unitToAdd.Levels[0].TrainingTime;	
		}
		
		foreach (TroopTraining item in queue) {
			
			if (item.UnitId == unitId) {
				List<TroopQueue> temp = new List<TroopQueue>(item.Queue);
				temp.Add(new TroopQueue() { HousingSpace = unitToAdd.HousingSpace, TrainingTime = unitToAdd.Levels[0].TrainingTime } );
				item.Queue = temp.ToArray();
				unitTypeInQueue = true;
				break;
			}
		}
		
		if (!unitTypeInQueue) {
			queue.Add(new TroopTraining() { UnitId = unitId, Queue = new [] { new TroopQueue() { HousingSpace = unitToAdd.HousingSpace, TrainingTime = unitToAdd.Levels[0].TrainingTime } } });
		}
	}
}
}
