/*
 * Drives a hatchery building's expedition cycle. The player picks an expedition; it is either paid
 * for or offered for purchase, and then a server command starts it. A once-per-second timer counts
 * down and updates the building's time label and progress bar. When the timer ends an egg appears,
 * and hatching it sends another command and puts the returned unit on the building's spawn block.
 * Enable and Disable show and wire the building-menu buttons while the building is selected, and
 * SetExpedition rebuilds a running or finished expedition from a saved end time and reward unit.
 */
using Zenrorel;
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenrorel.Core;
using Zenrorel.Commands;
using Zenrorel.Net;
using Zenrorel.IO;
using DG.Core;
using DG.Commands.Net;
using DG.Gameplay.Items;
using DG.Gameplay.Items.BuildingComponent;
using DG.Model;
using DG.VO;
using DG.UI;
using DG.UI.Panels;
using DG.Stats;
using DG.Utils;


namespace DG.Gameplay
{
    [RequireComponent(typeof(BuildingMainComponent))]
    public class HatcheryComponent : DGBehaviour
    {
        
        public GameObject icon;

        public BuildingBehaviour buildingBehaviour;
        private MapModel mapModel;
        private UserModel userModel;
        private ConstructionComponent constructionComponent;
        private GameObject panel;

        /// <summary>
        /// Seconds left in the current expedition. UpgradeInProgress lowers it by one per tick, and
        /// Hurry sets it to zero so the next tick finishes the expedition.
        /// </summary>
        public int remainingTime { get; private set; }

        private tk2dUIItem expeditionButton;
        private tk2dUIItem hatchButton;
        
        
        private int expeditionRemainingTime = 0;
        /// <summary>
        /// True while an unhatched egg is shown. ToggleEgg sets it to the opposite of its hatched
        /// flag, and OnHatchComplete clears it.
        /// </summary>
        private bool eggPending;
        /// <summary>
        /// True once a unit stands on the spawn block or a hatch has been requested; while true,
        /// Enable shows neither the hatch nor the expedition button.
        /// </summary>
        private bool hasUnit;

        public IDictionary<int, IItemVO> expeditionList;
        public ExpeditionVO currentExpedition;

        public tk2dSprite eggIcon;
        /// <summary>
        /// Set between Enable and Disable, so a finished timer re-selects the building only while
        /// the player has it selected.
        /// </summary>
        bool isSelected;
        /// <summary>
        /// Resolved from the building's node coordinates in Enable; OnHatchComplete places the
        /// hatched troop on this block, so Enable must have run first.
        /// </summary>
        Block mainBlock;

        int unitRewardId;
        /// <summary>
        /// Unit the running expedition will yield, used to tint the egg; 0 means no reward is
        /// known.
        /// </summary>
        int rewardUnitId;

        private void Start()
        {
            // Caches the expedition table, sibling components and the two shared buttons; a
            // BuildingMenu object must already exist in the scene when Start runs.
            expeditionList = DataManager.Instance.Get<GameModel>().Get<ExpeditionVO>();
            buildingBehaviour = gameObject.GetComponent<BuildingBehaviour>();
            constructionComponent = gameObject.GetComponent<ConstructionComponent>();
            expeditionButton = GameObject.Find("BuildingMenu").GetComponent<BuildingMenu>().expeditionButton;
            hatchButton = GameObject.Find("BuildingMenu").GetComponent<BuildingMenu>().hatchButton;
          
            mapModel = DataManager.Instance.Get<MapModel>();
            userModel = DataManager.Instance.Get<UserModel>();
        }


        public void Enable()
        {
            // Called when the building is selected: looks up the main map block under the building
            // and decides which menu button, if any, to show.
            mainBlock = mapModel.GetMainBlock(buildingBehaviour.MapPositionComponent.NodeCoords.X, buildingBehaviour.MapPositionComponent.NodeCoords.Y);

            List<UnitBehaviour> unitList = mainBlock.GetAllUnitsOfSpawnBlock(mainBlock);
            
            if (unitList.Count > 0)
            {
                hasUnit = true;
               
            }
            else if (!eggPending)
            {
                // With no units and no pending egg the hatchery counts as empty; with a pending
                // egg, hasUnit keeps its earlier value.
                hasUnit = false;
            }

            isSelected = true;

            // Buttons appear only when construction is Ready and no unit is present: the hatch
            // button if an egg waits, otherwise the expedition button. Each call adds one more
            // click handler, so every Enable needs a matching Disable.
            if (constructionComponent.state == ConstructionComponent.ConstructionState.Ready && !hasUnit)
            {
                if (eggPending)
                {
                    hatchButton.gameObject.SetActive(true);
                    hatchButton.OnClick += HatchEgg;
                }
                else
                {
                    expeditionButton.gameObject.SetActive(true);
                    expeditionButton.OnClick += ShowExpeditionPanel;
                }
            }
        }

        public void Disable()
        {
            // Hides both shared menu buttons and removes the handlers Enable attached; the null
            // checks cover a Disable that runs before Start has cached the buttons.
            isSelected = false;

            if (expeditionButton != null)
            {
                expeditionButton.gameObject.SetActive(false);
                expeditionButton.OnClick -= ShowExpeditionPanel;
            }

            if (hatchButton != null)
            {
                hatchButton.gameObject.SetActive(false);
                hatchButton.OnClick -= HatchEgg;
            }
        }

        /// <summary>
        /// Shows or hides the egg, picks the open or closed sprite, and tints it from the reward
        /// unit's eggColor, given as 0–255 channels; for example, 255,128,0 becomes roughly 1, 0.5,
        /// 0.
        /// </summary>
        void ToggleEgg(bool isVisible, bool isHatched)
        {
            Debug.LogWarning(this + " " + isVisible + " " + isHatched);
            eggIcon.transform.parent.gameObject.SetActive(isVisible);
            eggPending = !isHatched;

            if (isHatched)
            {
                eggIcon.SetSprite("Hatchery_egg_open");
            }
            else
            {
                eggIcon.SetSprite("Hatchery_egg");
            }

            if (rewardUnitId > 0)
            {
                UnitVO unitVo = DataManager.Instance.Get<GameModel>().Get<UnitVO>(rewardUnitId);
                eggIcon.color = new Color(unitVo.eggColor[0] / 255f, unitVo.eggColor[1] / 255f, unitVo.eggColor[2] / 255f);
            }
        }

        /// <summary>
        /// Sends the hatch request for this building's node. It marks hasUnit right away, without
        /// waiting for the reply, so that re-selecting the building shows neither button.
        /// </summary>
        void HatchEgg()
        {
            HatchEggCommand command = new HatchEggCommand(buildingBehaviour.MapPositionComponent.NodeCoords.X, buildingBehaviour.MapPositionComponent.NodeCoords.Y, OnHatchComplete);
            command.Execute();
            hasUnit = true;

            this.GetComponent<BuildingMainComponent>().Select();
        }

        /// <summary>
        /// Server reply to the hatch: plays the sound, opens the egg and adds the returned unit as
        /// a troop owned by the current user to mainBlock.
        /// </summary>
        void OnHatchComplete(CommandResponse response)
        {
            SoundManager.i.PlaySound(SoundManager.i.sfx_hatch);
            eggIcon.SetSprite("Hatchery_egg_open");
            eggPending = false;

            HatchResult result = StringSerializationAPI.Deserialize<HatchResult>(response.OriginalData);

            mapModel.AddTroop(mainBlock, result.UnitId, DataManager.Instance.Get<UserModel>().UserId, false, false);
        }

        private void ShowExpeditionPanel()
        {
            // The panel is kept in a field so that UpgradeInProgress can refresh it every tick
            // while it exists.
            panel = (GameObject)Instantiate(Resources.Load("Prefabs/Popups/ExpeditionPanel"));
            panel.GetComponent<ExpeditionPanelBehaviour>().init(this);

            if(remainingTime > 0)
            {
                panel.GetComponent<ExpeditionPanelBehaviour>().Refresh();
            }

            PopupManager.Instance.ShowPopup("LargePopup", PopupManager.PopupButton.Close, Language.Get("WF_PANEL_CONTENT_114"), panel, new Color());
        }

        void ShowBuyResourcesPopup()
        {

            // Shown when resources are short: the content lists what the expedition cost is
            // missing. Buying starts the expedition, and closing the popup reopens the expedition
            // panel.
            GemsPopupContentBehaviour panel = ((GameObject)Instantiate(Resources.Load("Prefabs/Popups/FinishNowContent"))).GetComponent<GemsPopupContentBehaviour>();

            panel.ComputeMissingResources(currentExpedition.Cost, "Expedition");
            panel.OnClick += BuyResourcesPopupClicked;
            panel.OnClose += OnMoreResourcesClosed;

            PopupManager.Instance.ShowPopup("LightPopup", PopupManager.PopupButton.Close, Language.Get("WF_POPUP_TITLE_6"), panel.gameObject, new Color());
        }

        void BuyResourcesPopupClicked()
        {
            // Same start command as in CheckStartExpedition, but with the flag set to true. The
            // local timer starts right away; the reward unit arrives later in
            // OnStartExpeditionComplete.
            var command = new StartExpeditionCommand(buildingBehaviour.MapPositionComponent.NodeCoords.X, buildingBehaviour.MapPositionComponent.NodeCoords.Y, currentExpedition.id, true, OnStartExpeditionComplete);
            command.Execute();

            StartExpedition();
        }


        void OnStartExpeditionComplete(CommandResponse response)
        {
            // Stores the reward unit from the reply so that ToggleEgg can tint the egg when the
            // timer ends.
            StartExpeditionResult result = StringSerializationAPI.Deserialize< StartExpeditionResult>(response.OriginalData);
            rewardUnitId = result.Expedition.Reward.UnitId;
        }

        void OnMoreResourcesClosed()
        {
            ShowExpeditionPanel();
        }

        /// <summary>
        /// Called with the expedition the player picked. HasEnoughResources returning 1 starts it
        /// and returns true, and 0 opens the purchase popup. Any other value returns false and does
        /// nothing further.
        /// </summary>
        internal bool CheckStartExpedition(ExpeditionVO selectedExpedition)
        {
            currentExpedition = selectedExpedition;

            int hasEnough = DataManager.Instance.Get<UserModel>().HasEnoughResources(currentExpedition.Cost);

            if (hasEnough == 1)
            {
                var command = new StartExpeditionCommand(buildingBehaviour.MapPositionComponent.NodeCoords.X, buildingBehaviour.MapPositionComponent.NodeCoords.Y, currentExpedition.id, false, OnStartExpeditionComplete);
                command.Execute();

                StartExpedition();

                return true;
            }
            else if (hasEnough == 0)
            {
                ShowBuyResourcesPopup();

                return false;
            }

            return false;
        }

        void StartExpedition()
        {
            // Restarts the countdown at the expedition's full duration; the first tick runs at
            // once, because the delay is 0.
            remainingTime = currentExpedition.Time;

            InvokeRepeating("UpgradeInProgress", 0, 1);
        }

        void UpgradeInProgress()
        {
            // Runs once per second; the building's construction state decides whether the timer
            // visuals may be drawn over it.
            --remainingTime;
            
            if (constructionComponent.state == ConstructionComponent.ConstructionState.Ready)
            {
                icon.gameObject.SetActive(true);
                constructionComponent.timeLabel.gameObject.SetActive(true);
                constructionComponent.timeLabel.text = Utils.Utils.FormatTimeSpan(TimeSpan.FromSeconds(remainingTime));
                constructionComponent.progressBar.gameObject.SetActive(true);
                // Progress is the elapsed fraction: for a Time of 60 and remainingTime of 45, the
                // bar shows 1 - 45/60 = 0.25.
                constructionComponent.progressBar.Value = 1f - (float)remainingTime / (float)currentExpedition.Time;
            }
            else
            {
                icon.gameObject.SetActive(false);
            }

            // Uses <= rather than == so that a Hurry, which zeroes the time, still ends the run
            // when the next tick takes it to -1.
            if (remainingTime <= 0)
            {
                ToggleEgg(true, false);

                if (isSelected)
                {
                    // Re-selects only if the player still has this building selected, so the menu
                    // picks up the new egg state.
                    this.GetComponent<BuildingMainComponent>().Select();
                }
                
                SoundManager.i.PlaySound(SoundManager.i.sfx_expedition_complete);
                
                // Stops the repeating tick; without this the count would keep going negative and
                // replay the completion each second.
                CancelInvoke("UpgradeInProgress");

                if (constructionComponent.state == ConstructionComponent.ConstructionState.Ready)
                {
                    icon.gameObject.SetActive(false);
                    constructionComponent.timeLabel.gameObject.SetActive(false);
                    constructionComponent.progressBar.gameObject.SetActive(false);
                }
            }

            if (panel != null)
            {
                panel.GetComponent<ExpeditionPanelBehaviour>().Refresh();
            }
        }

        public void Hurry()
        {
            int userGems = userModel.GetResource(Resource.Diamond);
            // TimeToGems converts the seconds left into a diamond price.
            int requiredGems = remainingTime.TimeToGems();

            if (requiredGems > userGems)
            {
                GameObject gemPanel = (GameObject)Instantiate(Resources.Load("Prefabs/Popups/BuyGemsContent"));
                // Only reached when requiredGems exceeds userGems, so the difference is positive;
                // for example, 30 owned and 50 required gives 20 missing.
                int gemsMissing = Mathf.Abs(userGems - requiredGems);
                gemPanel.GetComponent<BuyGemsContentBehaviour>().Init("HurryExpedition", gemsMissing);
                PopupManager.Instance.ShowPopup("LightPopup", PopupManager.PopupButton.Close, Language.Get("WF_POPUP_TITLE_5"), gemPanel, new Color());
            }
            else
            {
                var command = new SpeedUpExpeditionCommand(buildingBehaviour.MapPositionComponent.NodeCoords.X, buildingBehaviour.MapPositionComponent.NodeCoords.Y);
                command.Execute();
                // Zeroes the local timer after sending the speed-up, so the running tick finishes
                // the expedition on its next call.
                remainingTime = 0;

                PopupManager.Instance.CloseButtonClicked();
            }
        }

        /// <summary>
        /// Restores state from saved data. endTime is compared against the server's UTC time, so an
        /// endTime of 1000 with UTCTime 940 leaves 60 seconds.
        /// </summary>
        public void SetExpedition(int endTime, int expeditionId, int unitId, bool isMapOwner)
        {
            Debug.LogWarning(this + " EndTime: " + endTime + " " + expeditionId + " " + unitId);

            rewardUnitId = unitId;


            if (endTime > 0)
            {
                currentExpedition = DataManager.Instance.Get<GameModel>().Get<ExpeditionVO>(expeditionId);
                remainingTime = endTime - DataManager.Instance.Get<ServerModel>().UTCTime;

                Debug.LogWarning(this + " remainingTime: " + remainingTime);

                if (remainingTime > 0)
                {
                    // Only the map owner's view runs the countdown; other viewers keep the
                    // computed time without ticking.
                    if (isMapOwner)
                    {
                        InvokeRepeating("UpgradeInProgress", 0, 1);
                    }
                }
                else
                {
                    
                    // The end time has already passed, so the egg shows at once, closed and
                    // waiting to hatch.
                    ToggleEgg(true, false);
                }
            }
            else if(rewardUnitId != 0)
            {
                // No running expedition but a known reward unit: the egg shows already open, and
                // eggPending is cleared.
                ToggleEgg(true, true);
            }
        }
    }
}
