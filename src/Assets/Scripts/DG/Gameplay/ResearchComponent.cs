/*
 * Runs unit research timers at a building: it starts an upgrade after checking resources, or
 * resumes upgrades the owner already has running, then ticks once a second to drive the unit icon,
 * time label and progress bar of the building's construction component. When the timer reaches
 * zero the unit level is raised locally. The shared building-menu research button opens a panel
 * that each tick refreshes, and running short of resources opens a purchase popup whose close
 * reopens that panel.
 */
using System;
using System.Collections.Generic;
using DG.Commands.Net;
using DG.Core;
using DG.DataStructures;
using DG.Gameplay.Items.BuildingComponent;
using DG.Model;
using DG.UI;
using DG.UI.Panels;
using DG.Utils;
using DG.VO;
using Zenrorel.Core;
using UnityEngine;

namespace DG
{
    namespace Gameplay
    {
        /// <summary>
        /// ConstructionComponent, whose state, time label and progress bar the countdown uses, is
        /// fetched in Start.
        /// </summary>
        [RequireComponent(typeof (BuildingMainComponent))]
        public class ResearchComponent : DGBehaviour
        {
            public List<TroopTraining> queue = new List<TroopTraining>();
            public tk2dSprite unitIcon;
            private tk2dUIItem researchButton;

            public BuildingBehaviour buildingBehaviour;
            /// <summary>
            /// Research state is kept in single fields (this unit, remainingTime, level), so it
            /// describes one upgrade at a time.
            /// </summary>
            public UnitVO currentUnitUpgrade { get; private set; }
            private ConstructionComponent constructionComponent;
            private Block mainBlock;
            private int originalUnitsSize;
            /// <summary>
            /// Seconds left, decremented once per tick of UpgradeInProgress.
            /// </summary>
            public int remainingTime;
            private MapModel mapModel;
            private UserModel userModel;
            private GameObject panel;
            /// <summary>
            /// The unit's level when research began; it indexes Levels for both cost and duration.
            /// </summary>
            private int level;

            // Use this for initialization
            private void Start()
            {
                constructionComponent = gameObject.GetComponent<ConstructionComponent>();
                buildingBehaviour = gameObject.GetComponent<BuildingBehaviour>();
                // The research button belongs to the shared "BuildingMenu" object, not to this
                // building.
                researchButton = GameObject.Find("BuildingMenu").GetComponent<BuildingMenu>().researchButton;
                mapModel = DataManager.Instance.Get<MapModel>();
                userModel = DataManager.Instance.Get<UserModel>();
                // Only the owner's building resumes research, using the user's saved end times.
                if (buildingBehaviour.StatsComponent.ownerId == userModel.UserId)
                {
                    foreach (var pair in userModel.UnitResearch)
                    {
                        UnitResearchVO unit = pair.Value;
                        if (unit.EndUpgradeTime > 0)
                        {
                            UnitVO vo = DataManager.Instance.Get<GameModel>().Get<UnitVO>(unit.Id);
                            // Time left comes from the server clock, e.g. an end time of 1000
                            // against a server time of 940 resumes with 60 seconds.
                            int leftTime = unit.EndUpgradeTime - DataManager.Instance.Get<ServerModel>().UTCTime;
                            ResumeResearch(leftTime, vo);
                        }
                    }
                }
            }

            /// <summary>
            /// Stores the unit first so the popup and a later purchase can use it;
            /// HasEnoughResources returning 1 starts at once, 0 opens the purchase popup, and
            /// anything else simply returns false.
            /// </summary>
            public bool CheckStartResearch(UnitVO vo)
            {
                currentUnitUpgrade = vo;
                level = userModel.GetUnitLevel(currentUnitUpgrade.id);
                int hasEnoughResources = DataManager.Instance.Get<UserModel>().HasEnoughResources(currentUnitUpgrade.Levels[level].UpgradeCost);

                if (hasEnoughResources == 1)
                {
                    // Passes false as the second argument, where BuyResourcesPopupClicked passes
                    // true.
                    UpgradeTroopCommand command = new UpgradeTroopCommand(currentUnitUpgrade.id, false);
                    command.Execute();
                    StartResearch();
                    return true;
                }
                if (hasEnoughResources == 0)
                {
                    ShowBuyResourcesPopup();
                    return false;
                }

                return false;
            }

            private void BuyResourcesPopupClicked()
            {
                UpgradeTroopCommand command = new UpgradeTroopCommand(currentUnitUpgrade.id, true);
                command.Execute();
                StartResearch();
            }

            private void StartResearch()
            {
                remainingTime = currentUnitUpgrade.Levels[level].UpgradeTime;
                // The first tick fires immediately, so a 60-second upgrade shows 59 straight away.
                InvokeRepeating("UpgradeInProgress", 0.0f, 1.0f);
            }

            private void ResumeResearch(int remainingTime, UnitVO vo)
            {
                currentUnitUpgrade = vo;
                level = DataManager.Instance.Get<UserModel>().GetUnitLevel(currentUnitUpgrade.id);
                this.remainingTime = remainingTime;
                InvokeRepeating("UpgradeInProgress", 0.0f, 1.0f);
            }

            private void UpgradeInProgress()
            {
                remainingTime--;

                // The display only appears while construction is Ready; otherwise the icon is
                // hidden but the countdown keeps running.
                if (constructionComponent.state == ConstructionComponent.ConstructionState.Ready)
                {
                    unitIcon.gameObject.SetActive(true);
                    unitIcon.SetSprite(currentUnitUpgrade.IconName);

                    constructionComponent.timeLabel.gameObject.SetActive(true);
                    constructionComponent.timeLabel.text = DG.Utils.Utils.FormatTimeSpan(TimeSpan.FromSeconds(remainingTime));

                    constructionComponent.progressBar.gameObject.SetActive(true);
                    // Example: 45 seconds left of 60 gives 1 - 0.75 = 0.25.
                    constructionComponent.progressBar.Value =
                        1.0f - remainingTime / (float) currentUnitUpgrade.Levels[level].UpgradeTime;
                }
                else
                {
                    unitIcon.gameObject.SetActive(false);
                }

                // Uses <= 0 so a timer HurryUpgrade has set to 0 (then ticked to -1) still
                // completes.
                if (remainingTime <= 0)
                {
                    SoundManager.i.PlaySound(SoundManager.i.sfx_research_complete);

                    CancelInvoke("UpgradeInProgress");
                    userModel.UpgradeUnit(currentUnitUpgrade.id);
                    if (constructionComponent.state == ConstructionComponent.ConstructionState.Ready)
                    {
                        unitIcon.gameObject.SetActive(false);
                        constructionComponent.timeLabel.gameObject.SetActive(false);
                        constructionComponent.progressBar.gameObject.SetActive(false);
                    }
                }

                // The panel exists only after ShowResearchPanel, and is refreshed every tick while
                // it does.
                if (panel != null)
                {
                    panel.GetComponent<ResearchPanelBehaviour>().Refresh();
                }
            }

            public void HurryUpgrade()
            {
                SpeedUpTroopUpgradeCommand command = new SpeedUpTroopUpgradeCommand(currentUnitUpgrade.id);
                command.Execute();
                // Completion waits for the next tick of the running timer rather than happening
                // here.
                remainingTime = 0;
                if (panel != null)
                {
                    panel.GetComponent<ResearchPanelBehaviour>().Refresh();
                }
            }

            public void Enable()
            {
                if (constructionComponent.state == ConstructionComponent.ConstructionState.Ready)
                {
                    researchButton.gameObject.SetActive(true);
                    // Each Enable adds the click handler; Disable removes it, so the two calls
                    // need to stay paired.
                    researchButton.OnClick += ShowResearchPanel;
                }
            }

            public void Disable()
            {
                // Disable can run before Start has found the button, hence the null check.
                if (researchButton != null)
                {
                    researchButton.gameObject.SetActive(false);
                    researchButton.OnClick -= ShowResearchPanel;
                }
            }

            private void ShowResearchPanel()
            {
                // Kept in panel so ticks and HurryUpgrade can refresh it.
                panel =
                    (GameObject)
                    Instantiate(Resources.Load("Prefabs/Popups/ResearchPanel"));
                panel.GetComponent<ResearchPanelBehaviour>().init(this);
                PopupManager.Instance.ShowPopup("LargePopup", PopupManager.PopupButton.Close,
                    Language.Get("WF_PANEL_CONTENT_98"), panel, default(Color));
            }

            private void ShowBuyResourcesPopup()
            {
                GemsPopupContentBehaviour content =
                    ((GameObject)Instantiate(Resources.Load("Prefabs/Popups/FinishNowContent")))
                    .GetComponent<GemsPopupContentBehaviour>();
                // Missing amounts are worked out from the cost at the level stored by
                // CheckStartResearch.
                content.ComputeMissingResources(currentUnitUpgrade.Levels[level].UpgradeCost, "Academy");
                content.OnClick += BuyResourcesPopupClicked;
                // Closing the purchase popup returns the player to the research panel.
                content.OnClose += OnMoreResourcesClosed;

                PopupManager.Instance.ShowPopup("LightPopup", PopupManager.PopupButton.Close,
                    Language.Get("WF_POPUP_TITLE_6"), content.gameObject, default(Color));
            }

            private void OnMoreResourcesClosed()
            {
                ShowResearchPanel();
            }
        }
    }
}
