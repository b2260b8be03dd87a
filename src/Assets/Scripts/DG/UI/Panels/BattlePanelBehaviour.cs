/*
 * Drives the battle menu panel. Init sets up the PVP price or the locked overlay based on
 * stronghold level, wires button handlers and builds the PVE map list on the first call only, then
 * locks some buttons while tutorial steps remain. PVE shows the map list, or during the tutorial
 * starts a PVE battle directly. The PVP button opens house selection. Start PVP reads the
 * "House_<id>" PlayerPrefs flags written by BattlePanelHouseItemBehaviour, then checks cost and
 * offensive units. Every battle start configures the shared BattleModel first and then goes
 * through OnPVEMapClick, which fires the FSM event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using DG.Core;
using DG.Gameplay;
using DG.Model;
using DG.Utils;
using DG.VO;
using DG.UI.Panels.Components;

namespace DG.UI.Panels
{
    public class BattlePanelBehaviour : DGBehaviour
    {
        public BattlePanelItemBehaviour item;
        public BattlePanelSelectHouseBehaviour selectHousePanel;
        public Transform homeContent;
        public tk2dUIItem PVPButton;
        public tk2dUIItem PVEButton;
        public tk2dUIItem StartPVPButton;
        public Transform content;
        public tk2dUIScrollableArea scrollableArea;
        public tk2dUIItem closeButton;
        public tk2dUIItem backButton;
        public tk2dSprite bg;
        public tk2dTextMesh priceLabel;
        public GameObject PVPOverlay;
        public tk2dTextMesh PVPOverlayText;
        public ParticleSystem particles;

        /// <summary>
        /// Cached in Awake; Init and the handlers assume Awake has already run.
        /// </summary>
        ConfigModel configModel;
        MapModel mapModel;
        BattleModel battleModel;
        UserModel userModel;

        /// <summary>
        /// Set after the first Init so later calls don't subscribe handlers twice or instantiate
        /// the map list again.
        /// </summary>
        bool isInit;

        void Awake()
        {
            configModel = DataManager.Instance.Get<ConfigModel>();
            mapModel = DataManager.Instance.Get<MapModel>();
            battleModel = DataManager.Instance.Get<BattleModel>();
            userModel = DataManager.Instance.Get<UserModel>();
        }

        public void Init(List<BattleMenuVO> list)
        {
            particles.Play();

            // The same threshold of 3 is hard-coded in SelectHouse; the overlay text names the
            // building whose BuildingVO id is 3.
            int requiredStrongholdLevel = 3;
            if (userModel.StrongholdLevel >= requiredStrongholdLevel)
            {
                // BattleScoutCosts is indexed directly by stronghold level, the same index OnPVP
                // uses to build its cost.
                priceLabel.text = configModel.GameConfig.BattleScoutCosts[userModel.StrongholdLevel].FormatPrice();
                priceLabel.transform.parent.gameObject.SetActive(true);
                PVPOverlay.SetActive(false);
                PVPOverlayText.gameObject.SetActive(false);
            }
            else
            {
                priceLabel.transform.parent.gameObject.SetActive(false);
                PVPOverlay.SetActive(true);
                PVPOverlayText.text = string.Format(Language.Get("WF_PANEL_CONTENT_3"), requiredStrongholdLevel, DataManager.Instance.Get<GameModel>().Get<BuildingVO>(3).LocalizedName());
                // maxChars is set to the text length so the whole localized string is rendered.
                PVPOverlayText.maxChars = PVPOverlayText.text.Length;
            }

            backButton.gameObject.SetActive(false);
            content.gameObject.SetActive(false);
            homeContent.gameObject.SetActive(true);

            if (!isInit)
            {
                backButton.OnClick += OnBack;
                PVPButton.OnClick += SelectHouse;
                PVEButton.OnClick += OnPVE;
                StartPVPButton.OnClick += OnPVP;
                closeButton.OnClick += OnClose;

                int index = 0;
                int unlockedIndex = 0;
                foreach (BattleMenuVO menuVo in list)
                {
                    // Entries with id <= 0 get no row, and index counts only shown rows, so rows
                    // stay contiguous.
                    if (menuVo.id > 0)
                    {
                        GameObject instance = Instantiate(item.gameObject);
                        instance.transform.parent = content.transform;
                        // Rows are 160 apart starting at y=120, so the third shown row (index 2)
                        // sits at y=-200.
                        instance.transform.localPosition = new Vector3(-442, 120 - index * 160, -25);
                        instance.GetComponent<BattlePanelItemBehaviour>().init(menuVo);
                        instance.GetComponent<BattlePanelItemBehaviour>().OnClick += OnPVEMapClick;
                        if (!menuVo.Locked)
                        {
                            // After the loop this holds the index of the last unlocked shown row.
                            unlockedIndex = index;
                        }
                        index++;
                        scrollableArea.ContentLength += 160;
                    }
                }

                // Scrolls so the last unlocked row is at the top: unlockedIndex 2 gives y=320. The
                // Scale call negates the container's current x.
                Vector3 position = new Vector3(scrollableArea.contentContainer.transform.localPosition.x, unlockedIndex * 160, scrollableArea.contentContainer.transform.localPosition.z);
                scrollableArea.contentContainer.transform.localPosition = Vector3.Scale(new Vector3(-1, 1, 1), position);
                isInit = true;
            }

            // While tutorial steps remain, only PVE stays usable, which leads straight into a PVE
            // battle.
            if (DataManager.Instance.Get<UserModel>().TutorialSteps.Count > 0)
            {
                PVPButton.enabled = false;
                closeButton.enabled = false;
                backButton.enabled = false;
            }
            else
            {
                PVPButton.enabled = true;
                closeButton.enabled = true;
                backButton.enabled = true;
            }
        }

        void OnPVEMapClick()
        {
            // Every battle start passes through here, not only PVE map clicks. A PVP start while
            // the user has immunity first asks for confirmation, and only OK continues.
            if (battleModel.Type == BattleModel.BattleType.PVP && userModel.HasImmunity)
            {
                // Both popup handlers detach both subscriptions, so each popup answer is handled
                // once.
                PopupManager.Instance.OkClicked += ImmunityPopupOkClicked;
                PopupManager.Instance.CancelClicked += ImmunityPopupCancelClicked;
                PopupHelper.DisplayText(PopupManager.PopupButton.Ok | PopupManager.PopupButton.Cancel, Language.Get("WF_POPUP_CONTENT_31"), Language.Get("WF_POPUP_TITLE_31"), null, default(Color), default(Color));
                // The panel closes right away; the battle starts later from ImmunityPopupOkClicked
                // if OK is chosen.
                OnClose();
            }
            else
            {
                // BattleModel must already hold the battle type and map before this event is sent.
                DungeonGame.FSM.SendEvent("OnBattleMenuButtonClicked");
            }
        }

        void ImmunityPopupOkClicked(object sender, EventArgs e)
        {
            PopupManager.Instance.OkClicked -= ImmunityPopupOkClicked;
            PopupManager.Instance.CancelClicked -= ImmunityPopupCancelClicked;
            DungeonGame.FSM.SendEvent("OnBattleMenuButtonClicked");
        }

        void ImmunityPopupCancelClicked(object sender, EventArgs e)
        {
            PopupManager.Instance.OkClicked -= ImmunityPopupOkClicked;
            PopupManager.Instance.CancelClicked -= ImmunityPopupCancelClicked;
        }

        void OnBack()
        {
            selectHousePanel.gameObject.SetActive(false);
            PVEButton.gameObject.SetActive(true);
            PVPButton.gameObject.SetActive(true);
            homeContent.gameObject.SetActive(true);
            content.gameObject.SetActive(false);
            backButton.gameObject.SetActive(false);
        }

        void OnPVE()
        {
            if (userModel.TutorialSteps.Count > 0)
            {
                // The tutorial skips the map list and uses map id "-1".
                battleModel.ResetModel();
                battleModel.Type = BattleModel.BattleType.PVE;
                battleModel.MapId = "-1";
                OnPVEMapClick();
            }
            else
            {
                homeContent.gameObject.SetActive(false);
                content.gameObject.SetActive(true);
                backButton.gameObject.SetActive(true);
            }
        }

        void OnPVP()
        {
            ConfigModel config = DataManager.Instance.Get<ConfigModel>();

            // Only the second resource slot carries the scout cost; HasEnoughResources returning 1
            // is treated as affordable.
            int[] cost = new int[] { 0, config.GameConfig.BattleScoutCosts[userModel.StrongholdLevel], 0, 0 };

            List<int> selectedHouses = new List<int>();
            // Candidate ids run from -1 (the houseless entry) to 8, excluding the user's own
            // house; a house counts only if its flag is stored as 1.
            for (int houseId = -1; houseId <= 8; houseId++)
            {
                if (userModel.HouseId != houseId && PlayerPrefs.HasKey("House_" + houseId) && PlayerPrefs.GetInt("House_" + houseId) == 1)
                {
                    selectedHouses.Add(houseId);
                }
            }

            if (selectedHouses.Count == 0)
            {
                DataManager.Instance.Get<GameModel>().DisplayMessage(Language.Get("WF_ALERT_NEGATIVE_48"), SystemMessageType.Negative);
            }
            else if (userModel.HasEnoughResources(cost) == 1)
            {
                bool hasOffensiveUnits = battleModel.HasOffensiveUnits(DataManager.Instance.Get<UserModel>().UserId);
                if (hasOffensiveUnits)
                {
                    battleModel.ResetModel();
                    battleModel.Type = BattleModel.BattleType.PVP;
                    battleModel.MapId = string.Empty;
                    // byPass is 0 on this path and 1 when starting through the buy-resources
                    // popup.
                    battleModel.byPass = 0;
                    OnPVEMapClick();
                }
                else
                {
                    DataManager.Instance.Get<GameModel>().DisplayMessage(Language.Get("WF_ALERT_NEGATIVE_13"), SystemMessageType.Negative);
                }
            }
            else
            {
                // Not enough resources: a popup offers to cover the shortfall for "EnterPVP". Its
                // click starts PVP through BuyResourcesPopupClicked without checking offensive
                // units again.
                GemsPopupContentBehaviour gemsContent = (Instantiate(Resources.Load("Prefabs/Popups/FinishNowContent")) as GameObject).GetComponent<GemsPopupContentBehaviour>();
                gemsContent.ComputeMissingResources(cost, "EnterPVP");
                gemsContent.OnClick += BuyResourcesPopupClicked;
                PopupManager.Instance.ShowPopup("LightPopup", PopupManager.PopupButton.Close, Language.Get("WF_POPUP_TITLE_6"), gemsContent.gameObject, default(Color));
                OnClose();
            }
        }

        void ShowSelectHousePanel()
        {
            PVEButton.gameObject.SetActive(false);
            PVPButton.gameObject.SetActive(false);
            backButton.gameObject.SetActive(true);
            selectHousePanel.gameObject.SetActive(true);
            selectHousePanel.Init();
        }

        void SelectHouse()
        {
            UserModel user = DataManager.Instance.Get<UserModel>();
            // Same stronghold threshold as the overlay check in Init.
            if (user.StrongholdLevel >= 3)
            {
                ShowSelectHousePanel();
            }
            else
            {
                DataManager.Instance.Get<GameModel>().DisplayMessage(Language.Get("WF_ALERT_NEGATIVE_34"), SystemMessageType.Negative);
            }
        }

        void BuyResourcesPopupClicked()
        {
            // Mirrors the PVP setup in OnPVP, with byPass set to 1.
            DataManager.Instance.Get<BattleModel>().ResetModel();
            DataManager.Instance.Get<BattleModel>().Type = BattleModel.BattleType.PVP;
            DataManager.Instance.Get<BattleModel>().MapId = string.Empty;
            DataManager.Instance.Get<BattleModel>().byPass = 1;
            OnPVEMapClick();
        }

        /// <summary>
        /// Resets the house selection view, stops the particles started in Init, restores the HUD
        /// camera position and re-enables the game camera; the panel object itself is not
        /// deactivated here.
        /// </summary>
        void OnClose()
        {
            selectHousePanel.gameObject.SetActive(false);
            PVEButton.gameObject.SetActive(true);
            PVPButton.gameObject.SetActive(true);
            particles.Stop();
            DungeonGame.HUDCamera.transform.position = DataManager.Instance.Get<ConfigModel>().AppConfig.hudCameraPosition;
            DungeonGame.GameCamera.gameObject.SetActive(true);
        }

        void OnDestroy()
        {
            // Removes the five handlers subscribed in Init.
            closeButton.OnClick -= OnClose;
            backButton.OnClick -= OnBack;
            PVPButton.OnClick -= SelectHouse;
            PVEButton.OnClick -= OnPVE;
            StartPVPButton.OnClick -= OnPVP;
        }
    }
}
