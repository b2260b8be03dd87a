/*
 * Drives a building's troop training panel. init builds one train button per bastion-troop unit,
 * and each button feeds OnAddTroop or OnTroopInfo. FixedUpdate redraws the queue slots, capacity,
 * remaining time and gem price from the shared TrainComponent on every physics step. Adding a
 * troop checks housing capacity and resources, sends a train command, updates the component's
 * queue and size, and deducts the cost. A queued slot's remove button sends a cancel command,
 * refunds the cost and trims the queue. The accelerate button spends totalGems to finish all
 * training, or opens a gem purchase popup if the player has too few. unitsButtons and the
 * training-complete subscription exist only after init.
 */
using DG.Core;
using DG.Gameplay;
using DG.UI;
using DG.UI.Panels.Components;
using DG.VO;
using System;
using UnityEngine;
using System.Collections.Generic;
using DG.Model;
using DG.Commands.Net;
using DG.DataStructures;
using DG.View.ButtonBehaviour;
using DG.Stats;
using Zenrorel.Core;

namespace DG.UI.Panels
{
    public class BastionProduceTroopsPanelBehaviour : DGBehaviour
    {
        /// <summary>
        /// Set by FixedUpdate: InProgress once the head entry holds queued troops, Finished when
        /// the queue empties. Each change also toggles the accelerate controls.
        /// </summary>
        enum TroopProductionState
        {
            InProgress, Finished
        }

        private TroopProductionState state;
		public Transform trainUnitButtonsAnchor;
		public GameObject trainUnitButtonTemplate;
		public GameObject comingSoonTemplate;

		public GameObject accelerateLabel;
		public tk2dUIItem accelerateButton;
        public QueuedUnitComponentBehaviour[] queuedUnits;
		public tk2dTextMesh capacityLabel;
		private DateTime currentUnitEndTime;
		private int currentUnitTrainingTime;
		public TrainComponent trainComponent;
		public Transform infoContent;
		public Transform trainContent;
		public tk2dUIItem backButton;
		/// <summary>
		/// Passed with the unit id to the train and cancel commands.
		/// </summary>
		public int x;
		public int y;
		public tk2dTextMesh totalTimeLabel;
		public tk2dTextMesh gemsAmountLabel;

		private List<TrainUnitButtonBehaviour> unitsButtons;
		private UnitInfoPanelBehaviour unitInfoPanel;
		/// <summary>
		/// Gem price of finishing all queued training. It is recomputed every FixedUpdate while
		/// InProgress and spent by OnFinishTrainingClicked.
		/// </summary>
		private int totalGems;
		private UserModel userModel;

		private void Awake()
		{
			userModel = Singleton<DataManager>.Instance.Get<UserModel>();
			state = TroopProductionState.Finished;
			accelerateButton.gameObject.SetActive(false);
            accelerateLabel.SetActive(false);
			totalTimeLabel.text = string.Empty;

            foreach (QueuedUnitComponentBehaviour behaviour in queuedUnits)
            {
                behaviour.removeButton.OnClickUIItem += DequeueUnit;
                // While tutorial steps remain, the remove buttons are disabled but stay
                // subscribed.
                if (userModel.TutorialSteps.Count > 0)
                {
                    behaviour.removeButton.enabled = false;
                }
            }

			accelerateButton.OnClick += OnFinishTrainingClicked;
		}

		public void init(TrainComponent component)
		{
			trainComponent = component;
			trainComponent.UnitTrainngComplete += OnUnitTrainingComplete;

			unitsButtons = new List<TrainUnitButtonBehaviour>();

			IDictionary<int, IItemVO> itemList = Singleton<DataManager>.Instance.Get<GameModel>().Get<UnitVO>();

			foreach (KeyValuePair<int, IItemVO> item in itemList)
			{
				// Only units whose category equals BastionTroop get a button.
				if ((item.Value as UnitVO).Category == (int)UnitCategory.BastionTroop)
				{
					GameObject unitButton = GameObject.Instantiate(trainUnitButtonTemplate);
					TrainUnitButtonBehaviour unitButtonBehaviour = unitButton.GetComponent<TrainUnitButtonBehaviour>();
					unitsButtons.Add(unitButtonBehaviour);
					unitButtonBehaviour.init(this, item.Value as UnitVO);
					unitButtonBehaviour.TroopAdded += OnAddTroop;
					unitButtonBehaviour.TroopInfo += OnTroopInfo;
					unitButton.transform.parent = trainUnitButtonsAnchor;
					// Buttons sit on a grid with cells 174 wide and 180 high, placed by order.
					// Orders 0 to 3 fill the first row at x = 75 + 174*order. Order 5, for
					// example, goes to column 5 % 4 = 1 (x = 249) and row 5 / 4 = 1 (y = -180).
					if ((item.Value as UnitVO).order <= 3)
					{
						unitButton.transform.localPosition = new Vector3((75 + 174 * ((item.Value as UnitVO).order)), 0f, -10f);
					}
					else
					{
						unitButton.transform.localPosition = new Vector3((75 + 174 * (((item.Value as UnitVO).order) % 4)), -180 * ((item.Value as UnitVO).order / 4) , -10f);
					}

				}
			}

			// The loop runs once, with i = 1, placing one coming-soon object at x = 249, y = -180.
			for (int i = 1; i < 2; i++)
			{
				GameObject comingSoonObject = GameObject.Instantiate(comingSoonTemplate);
				comingSoonObject.transform.parent = trainUnitButtonsAnchor;
				comingSoonObject.transform.localPosition = new Vector3((75 + 174 * (i)), -180, -10f);
			}

			// The info panel is created once, parented under infoContent and kept hidden until a
			// troop info event.
			GameObject content = (GameObject)Instantiate(Resources.Load("Prefabs/Popups/UnitInfoPanel"));
            unitInfoPanel = content.GetComponent<UnitInfoPanelBehaviour>();
			unitInfoPanel.gameObject.transform.parent = infoContent;
			unitInfoPanel.gameObject.transform.localPosition = Vector3.zero;
			unitInfoPanel.gameObject.SetActive(false);
			backButton.gameObject.SetActive(false);
			backButton.OnClick += OnBackButtonClick;

			// Update children's layers
			Utils.Utils.ChangeLayersRecursively(transform, "PopupLayer");
		}

		/// <summary>
		/// Returns from the info view to the training grid and restores the panel title.
		/// </summary>
		private void OnBackButtonClick() 
		{
			backButton.gameObject.SetActive(false);
			unitInfoPanel.gameObject.SetActive(false);
			trainContent.gameObject.SetActive(true);
			Singleton<PopupManager>.Instance.setTitle(Language.Get("WF_GENERAL_BUTTON_2").ToUpper());
		}

		/// <summary>
		/// Replaces the training grid with the info panel for this unit at the player's level of
		/// it, and sets the title to the unit's name.
		/// </summary>
		private void OnTroopInfo(object sender, AddTroopEventArgs args)
		{
			unitInfoPanel.setData(args.UnitData, userModel.GetUnitLevel(args.UnitData.id));
			unitInfoPanel.gameObject.SetActive(true);
			trainContent.gameObject.SetActive(false);
			backButton.gameObject.SetActive(true);
			Singleton<PopupManager>.Instance.setTitle(args.UnitData.LocalizedName().ToUpper());

		}

		/// <summary>
		/// Each button recalculates its troops when the component reports a finished unit.
		/// </summary>
		private void OnUnitTrainingComplete(object sender, EventArgs e)
		{
			foreach (TrainUnitButtonBehaviour button in unitsButtons)
			{
				button.CalculateTroops();
			}
		}

		/// <summary>
		/// During the tutorial the action manager is notified after every add attempt, including
		/// ones AddUnitToQueue rejects.
		/// </summary>
		private void OnAddTroop(object sender,AddTroopEventArgs args)
		{
			AddUnitToQueue(args.UnitData.id);
			if (userModel.TutorialSteps.Count > 0)
			{
				ActionManager.i.OnTrainPanelInput();
			}
		}
        
        void OnDestroy()
        {
            foreach (QueuedUnitComponentBehaviour behaviour in queuedUnits)
            {
                behaviour.removeButton.OnClickUIItem -= DequeueUnit;
            }
            trainComponent.UnitTrainngComplete -= OnUnitTrainingComplete;
			accelerateButton.OnClick -= OnFinishTrainingClicked;
            backButton.OnClick -= OnBackButtonClick;
        }

		private void OnFinishTrainingClicked()
		{
			// If the balance is below totalGems, a buy-gems popup opens with the shortfall; for
			// example, 30 needed with 12 held gives 18.
			int fundGems = userModel.GetResource(Resource.Diamond);
			
			if (totalGems > fundGems)
			{
				
				GameObject content = (GameObject)Instantiate(Resources.Load("Prefabs/Popups/BuyGemsContent"));
				int difference = Mathf.Abs(fundGems - totalGems);
				content.GetComponent<BuyGemsContentBehaviour>().Init("SpeedUpUnits",difference);

				Singleton<PopupManager>.Instance.ShowPopup("LightPopup", PopupManager.PopupButton.Close, Language.Get("WF_POPUP_TITLE_5"), content);
			}
			else
			{
				accelerateButton.gameObject.SetActive(false);
				trainComponent.FinishTraining();

				// Charges totalGems in the first slot of the four-element resource array and zero
				// in the others.
				userModel.DecreaseResources(new int[] { totalGems, 0, 0, 0 });
				AnalyticsManager.i.LogGemsSpent("HurryTroops", totalGems);
			}
		}

		/// <summary>
		/// Returns false only if the unit's housing space, added to the space already queued,
		/// exceeds capacity; reaching capacity exactly is allowed. With capacity 20 and 18 queued,
		/// 2 more passes and 3 more fails.
		/// </summary>
		private bool CheckQueueSize(UnitVO vo)
		{
			if ((trainComponent.actualUnitsSize + vo.HousingSpace) > trainComponent.buildingBehaviour.Capacity())
			{
				return false;
			}

			return true;
		}
        
		/// <summary>
		/// Queues one unit of the given id. Over capacity, it shows a message naming the building
		/// and stops. Otherwise it prices the unit at the player's level for it, and if that is
		/// affordable, runs the command before updating queued size and queue and deducting the
		/// cost.
		/// </summary>
		private void AddUnitToQueue(int id)
		{
			UnitVO vo = Singleton<DataManager>.Instance.Get<GameModel>().Get<UnitVO>(id);

			if (!CheckQueueSize(vo))
			{
				string messageText = string.Format(Language.Get("WF_ALERT_NEGATIVE_12"), trainComponent.buildingBehaviour.BuildingData.LocalizedName());

				Singleton<DataManager>.Instance.Get<GameModel>().DisplayMessage(messageText, SystemMessageType.Negative);
				return;
			}

			int[] cost = vo.Levels[userModel.GetUnitLevel(id)].Cost;
			
			int canBuy = userModel.HasEnoughResources(cost);

            // HasEnoughResources returns an int, and only 1 counts as affordable. Any other value
            // opens the resources popup for this unit and cost.
            if (canBuy == 1)
            {
                TrainTroopsCommand command = new TrainTroopsCommand(x, y, id, 1, false);
                command.Execute();

                AnalyticsManager.i.LogTroop(AnalyticsManagerEvents.CITY_Produce_Troop, vo, trainComponent.buildingBehaviour.StatsComponent.level.ToString());
                trainComponent.actualUnitsSize += vo.HousingSpace;
                trainComponent.AddTroopToQueue(id);
                userModel.DecreaseResources(cost);
            }
            else
            {
                trainComponent.ShowResourcesPopup(id, cost);
            }
		}

		/// <summary>
		/// The capacity label is refreshed every step; the rest depends on state and the queue.
		/// </summary>
		void FixedUpdate()
		{
			capacityLabel.text = Language.Get("WF_STAT_NAME_3") + " " + trainComponent.actualUnitsSize + "/" + trainComponent.buildingBehaviour.Capacity();

			if (state == TroopProductionState.InProgress && trainComponent.queue != null)
			{
			    if (trainComponent.queue.Count > 0)
			    {
			        int size = trainComponent.queue.Count;

			        QueuedUnitComponentBehaviour qb = null;

			        // All slots are hidden, then each queue entry reactivates the slot with the
			        // matching unitId at x = i*110, so entry 2 sits at 220. The loop runs from the
			        // end, so when entry 0 has a matching slot, qb ends as that slot and gets the
			        // countdown and progress below.
			        foreach (QueuedUnitComponentBehaviour cb in queuedUnits)
			            cb.gameObject.SetActive(false);

			        for (int i = size - 1; i >= 0; i--)
			        {
			            foreach (QueuedUnitComponentBehaviour behaviour in queuedUnits)
			            {
			                if (behaviour.unitId == trainComponent.queue[i].UnitId)
			                {
			                    qb = behaviour;

			                    qb.gameObject.SetActive(true);
			                    qb.progressBar.Value = 0f;
			                    qb.progressBar.gameObject.SetActive(false);

			                    qb.gameObject.transform.localPosition = new Vector3(i*110, 0, -10f);
                                
			                    qb.countLabel.text = "x" + trainComponent.queue[i].Queue.Length;
			                    qb.timeLabel.text = string.Empty;

			                }
			            }
			        }

			        int totalTrainingTime = trainComponent.totalTrainingTime;

			        currentUnitTrainingTime = trainComponent.currentTroopRemainingTime;

			        // Each end time is UtcNow plus the remaining seconds and is then subtracted
			        // from UtcNow again, so each TimeSpan is about the remaining seconds; 90
			        // seconds formats as 1m30s.
			        currentUnitEndTime = DateTime.UtcNow;
			        currentUnitEndTime = currentUnitEndTime.AddSeconds(currentUnitTrainingTime);

			        TimeSpan currentUnit = currentUnitEndTime.Subtract(DateTime.UtcNow);

			        DateTime endTime = DateTime.UtcNow;
			        endTime = endTime.AddSeconds(totalTrainingTime);

			        TimeSpan total = endTime.Subtract(DateTime.UtcNow);

			        totalTimeLabel.text = Utils.Utils.FormatTimeSpan(total);

			        totalGems = Utils.Utils.TimeToGems((int)total.TotalSeconds);
			        // The price is at least one gem, even when the time converts to zero.
			        if (totalGems == 0)
			        {
			            totalGems = 1;
			        }
			        gemsAmountLabel.text = Utils.Utils.FormatPrice(totalGems);

			        qb.timeLabel.text = Utils.Utils.FormatTimeSpan(currentUnit);
			        // Progress is the elapsed fraction of the current troop: 30 s remaining of 120
			        // s gives 1 - 0.25 = 0.75.
			        float remainingRatio = (float) trainComponent.currentTroopRemainingTime/
			                     (float) trainComponent.troopTrainingTime;
			        qb.progressBar.Value = 1 - remainingRatio;
			        qb.progressBar.gameObject.SetActive(true);
			    }
			    else
			    {
			        // Queue empty: switch to Finished and hide the accelerate controls, total time
			        // and all slots.
			        state = TroopProductionState.Finished;
			        accelerateButton.gameObject.SetActive(false);
			        accelerateLabel.SetActive(false);
			        totalTimeLabel.text = string.Empty;

                    foreach (QueuedUnitComponentBehaviour behaviour in queuedUnits)
			        {
			            behaviour.gameObject.SetActive(false);
			        }
			    }
			}
			else if (trainComponent.queue != null && trainComponent.queue.Count > 0)
			{
				// From Finished, the panel enters InProgress only once the head entry holds at
				// least one queued troop.
				TroopTraining troop = trainComponent.queue[0];

				if (troop.Queue.Length > 0)
				{
					state = TroopProductionState.InProgress;
					accelerateButton.gameObject.SetActive(true);
					accelerateLabel.SetActive(true);
				}
			}
		}

		/// <summary>
		/// Removes one troop of the slot's unit. The unit is found through the button's parent, its
		/// housing space is released and a cancel command for one unit is sent before the local
		/// queue is edited.
		/// </summary>
		private void DequeueUnit(tk2dUIItem item)
		{
			int unitId = item.transform.parent.GetComponent<QueuedUnitComponentBehaviour>().unitId;

			trainComponent.actualUnitsSize -= Singleton<DataManager>.Instance.Get<GameModel>().Get<UnitVO>(unitId).HousingSpace;
			
			CancelTroopsTrainingCommand command = new CancelTroopsTrainingCommand(x, y, unitId, 1);
			command.Execute();

			TroopQueue[] queue = null;
			int count = trainComponent.queue.Count;
			for (int i = 0; i < count; i++)
			{
				TroopTraining training = trainComponent.queue[i];
				if (training.UnitId == unitId)
				{
					queue = training.Queue;

					// Drops the last element of that entry's queue array through a list copy, then
					// refunds the cost at the player's current level for the unit.
					List<TroopQueue> list = new List<TroopQueue>(queue);
					list.RemoveAt(list.Count - 1);
					queue = list.ToArray();

					training.Queue = queue;
					int[] cost = Singleton<DataManager>.Instance.Get<GameModel>().Get<UnitVO>(unitId).Levels[userModel.GetUnitLevel(unitId)].Cost;
					userModel.IncreaseResources(cost);

					if (queue.Length <= 0)
					{
						bool isCurrentTroop = false;

						// This compares references. queue is the new array just assigned to
						// training.Queue, so the check is true only when the emptied entry is the
						// head.
						if (trainComponent.queue[0].Queue == queue)
						{
							isCurrentTroop = true;
						}

						trainComponent.queue.Remove(training);
						// If the head entry was removed and others remain, the new head's
						// remaining time resets to the training time in its unit's first Levels
						// entry.
						if (trainComponent.queue.Count > 0 && isCurrentTroop)
						{
							trainComponent.currentTroopRemainingTime = Singleton<DataManager>.Instance.Get<GameModel>().Get<UnitVO>(trainComponent.queue[0].UnitId).Levels[0].TrainingTime;
						}
					}
					// Only the first entry matching the unit id is changed.
					break;
				}
			}
		}
    }
}
