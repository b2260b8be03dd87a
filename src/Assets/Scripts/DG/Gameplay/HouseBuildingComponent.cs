/*
 * Shows a building's house membership and handles joining or changing a house. On Start, the house
 * id comes from the user when the building is theirs, or from the battle target otherwise. A
 * positive id draws the flags and banner, and zero or less hides them. While the building is
 * selected, the claim button opens the house list, and the share-troops button appears only for a
 * user already in a house. HouseSelected charges the change cost, with the first claim free, then
 * updates the user and redraws the banner.
 */
using UnityEngine;
using Zenrorel.Core;
using DG.Core;
using DG.VO;
using DG.UI;
using DG.Model;
using System.Collections.Generic;
using DG.Commands.Net;
using DG.Stats;

namespace DG.Gameplay
{
    [RequireComponent(typeof(BuildingMainComponent))]
    public class HouseBuildingComponent : DGBehaviour, IHideableComponent
    {
        public tk2dSprite houseBanner;
        public tk2dSprite houseFlagRight;

        public tk2dSprite houseFlagLeft;
        public tk2dSprite troopRequestIcon;

        private tk2dUIItem claimButton;
        private tk2dUIItem troopsButton;
        private BuildingBehaviour buildingBehaviour;

        private MapModel mapModel;
        private ConfigModel configModel;
        private GameModel gameModel;
        private UserModel userModel;

        /// <summary>
        /// Id of the house whose flags are drawn; zero or below means no house.
        /// </summary>
        private int houseId;
        private void Start()
        {
            claimButton = GameObject.Find("BuildingMenu").GetComponent<BuildingMenu>().claimButton;
            troopsButton = GameObject.Find("BuildingMenu").GetComponent<BuildingMenu>().shareTroopsButton;

            buildingBehaviour = GetComponent<BuildingBehaviour>();

            mapModel = DataManager.Instance.Get<MapModel>();
            configModel = DataManager.Instance.Get<ConfigModel>();
            gameModel = DataManager.Instance.Get<GameModel>();
            userModel = DataManager.Instance.Get<UserModel>();

            // Buildings the user owns show the user's own house; any other building shows the
            // house of the user being attacked.
            if(buildingBehaviour.StatsComponent.ownerId == userModel.UserId)
            {
                houseId = userModel.HouseId;
            }
            else
            {
                houseId = DataManager.Instance.Get<BattleModel>().TargetUserHouseId;
            }
            
            if(houseId <= 0)
            {
                Hide();
            }
            else
            {
                ShowHouseBanner();
            }
            
            // The troop-request marker always starts hidden; ShowTroopRequestIcon turns it on from
            // outside.
            HideTroopRequestIcon();
        }

        void ShowHouseBanner()
        {
            
                // Sprite names carry the house id as a suffix; houseId 3 selects
                // "Social_building_flag_house3" and "Social_building_house3".
                houseFlagRight.SetSprite("Social_building_flag_house" + houseId);
                houseFlagLeft.SetSprite("Social_building_flag_house" + houseId);
                houseBanner.SetSprite("Social_building_house" + houseId);
                houseBanner.gameObject.SetActive(true);
                houseFlagRight.gameObject.SetActive(true);
                houseFlagLeft.gameObject.SetActive(true);

                Transform towerAssets = gameObject.transform.Find("Assets/MainSprite0");
                tk2dSprite assetSprite = towerAssets.gameObject.GetComponent<tk2dSprite>();

                // Swaps the building's main sprite, found at Assets/MainSprite0, to the level-one
                // look once a house is shown.
                assetSprite.SetSprite("Social_building_lvl1");

        }
        
        public void Enable()
        {
            // The claim button always appears. The troop button needs a house, and Disable removes
            // its handler under the same HouseId check.
            claimButton.gameObject.SetActive(true);
            claimButton.OnClick += OnClaim;

            if (userModel.HouseId > 0)
            {
                troopsButton.gameObject.SetActive(true);
                troopsButton.OnClick += OnShareTroops;
            }

            // Below the required stronghold level, selecting the building also opens the info
            // panel that explains the requirement.
            if (userModel.StrongholdLevel < configModel.GameConfig.HouseNeededStrongholdLevel)
            {
                ShowInfo();
            }
        }

        void OnShareTroops()
        {
            // Passes the capacity of the building's current level entry, indexed by
            // StatsComponent.level, to the share-troops popup.
            PopupHelper.DisplayShareTroops(buildingBehaviour.BuildingData.Levels[buildingBehaviour.StatsComponent.level].Capacity);
            HideTroopRequestIcon();
        }

        public void Hide()
        {
            houseBanner.gameObject.SetActive(false);
            houseFlagRight.gameObject.SetActive(false);
            houseFlagLeft.gameObject.SetActive(false);
        }

        void OnClaim()
        {
            // The same stronghold-level gate as in Enable. Claiming is refused with a negative
            // message instead of opening the house list.
            if(userModel.StrongholdLevel < configModel.GameConfig.HouseNeededStrongholdLevel)
            {
                DataManager.Instance.Get<GameModel>().DisplayMessage(string.Format(Language.Get("WF_ALERT_NEGATIVE_28")), SystemMessageType.Negative);
            }
            else
            {
                // Copies every HouseVO from the game data into a list for the join popup, which
                // calls HouseSelected back on this component.
                List<HouseVO> houses = new List<HouseVO>();
                IDictionary<int, IItemVO> allHouses = gameModel.Get<HouseVO>();
                foreach (var house in allHouses)
                {
                    houses.Add((HouseVO)house.Value);
                }

                PopupHelper.DisplayJoinHouse(houses, this);
            }
        }

        public void HouseSelected(HouseVO vo)
        {
            UserModel user = DataManager.Instance.Get<UserModel>();
            int[] gemCost = DataManager.Instance.Get<ConfigModel>().GameConfig.ChangeHouseCost;

            int result = user.HasEnoughResources(gemCost);

            // Proceeds when the user can pay the change cost, or when they have no house yet,
            // since the first claim is free.
            if (result == 1 || user.HouseId <= 0)
            {
                var command = new ClaimHouseCommand(vo.id);
                command.Execute();

                // user.HouseId still holds the old value here: a positive one means a change of
                // house, zero or below means a first claim, which is also logged.
                if (user.HouseId > 0)
                {
                    GameObject resultPanel = (GameObject)Instantiate(Resources.Load("Prefabs/Popups/GirlInfoPanel"));
                    resultPanel.GetComponent<GirlInfoPanelBehaviour>().InitWithHouseClaimed(Language.Get("WF_ALERT_POSITIVE_13"), vo.id, 0);
                }
                else
                {
                    GameObject resultPanel = (GameObject)Instantiate(Resources.Load("Prefabs/Popups/GirlInfoPanel"));
                    resultPanel.GetComponent<GirlInfoPanelBehaviour>().InitWithHouseClaimed(Language.Get("WF_ALERT_POSITIVE_11"), vo.id, 0);

                    AnalyticsManager.i.LogEventWithStrongHoldLevel(AnalyticsManagerEvents.CITY_HouseBuildingClaimed);
                }

                // The logged amount is the diamond entry of the cost, or 0 for a first claim; it
                // must be read before SetHouseId below changes HouseId.
                int amount = gemCost[(int)Resource.Diamond];
                if (user.HouseId <= 0)
                {
                    amount = 0;
                }

                AnalyticsManager.i.LogJoinHouse(AnalyticsManagerEvents.CITY_HouseChosen, amount, vo.id, vo.order);

                user.SetHouseId(vo.id);
                houseId = vo.id;

                // A level-0 building is levelled up once a house is claimed.
                if(buildingBehaviour.StatsComponent.level == 0)
                {
                    buildingBehaviour.StatsComponent.LevelUp();
                }

                ShowHouseBanner();

                SoundManager.i.PlaySound(SoundManager.i.sfx_jingle_logo_game);

                // Re-selects the building so the menu reflects the new house, then closes the open
                // popup.
                gameObject.GetComponent<BuildingMainComponent>().Select();
                PopupManager.Instance.CloseButtonClicked();
            }
            else
            {
                GameObject panel = (GameObject)Instantiate(Resources.Load("Prefabs/Popups/BuyGemsContent"));
                // Diamonds still needed to pay the change cost; for example, 40 owned against a
                // cost of 100 gives 60.
                int missingResources = Mathf.Abs(DataManager.Instance.Get<UserModel>().GetResource(Resource.Diamond) - gemCost[(int)Resource.Diamond]);
                panel.GetComponent<BuyGemsContentBehaviour>().Init("Change house", missingResources);
                PopupManager.Instance.ShowPopup("LightPopup", PopupManager.PopupButton.Close, Language.Get("WF_POPUP_TITLE_5"), panel, new Color());
            }
        }

        void ShowInfo()
        {
            GameObject panel = (GameObject)Instantiate(Resources.Load("Prefabs/Popups/GirlInfoPanel"));
            panel.GetComponent<GirlInfoPanelBehaviour>().Init(Language.Get("WF_SLIDE_CONTENT_19"), 0, true);
        }

        public void Disable()
        {
            if (claimButton != null)
            {
                claimButton.gameObject.SetActive(false);
                claimButton.OnClick -= OnClaim;
            }

            if (userModel.HouseId > 0 && troopsButton != null)
            {
                troopsButton.gameObject.SetActive(false);
                troopsButton.OnClick -= OnShareTroops;
            }
        }

        public void ShowTroopRequestIcon()
        {
            troopRequestIcon.gameObject.SetActive(true);
        }

        public void HideTroopRequestIcon()
        {
            troopRequestIcon.gameObject.SetActive(false);
        }
    }
}
