/*
 * Builds and runs the shop popup. Init reads the shop, config and user data. CreateShop makes one
 * main-menu button for each non-decoration shop category, plus a hidden content area named after
 * that category's id. A click on a category button swaps the main menu for its content area.
 * Building and shield item buttons go into two lists, which RefreshAvailableBuildings and
 * RefreshAvailableShields re-sort, reposition and wire to click handlers, and these refreshes can
 * be called again from outside. A purchase checks the user's resources, then either starts the
 * build FSM event, runs a buy command or opens a popup offering gems. selectedShopCategory stays
 * -1 while no category is open, and its value decides whether closing the popup shows the worker
 * offer.
 */
using System;
using System.Collections.Generic;
using DG.Commands.Net;
using DG.Core;
using DG.Data;
using DG.Gameplay.Items.Units;
using DG.Model;
using DG.Stats;
using DG.UI;
using DG.Utils;
using DG.VO;
using DG.View.ButtonBehaviour;
using HutongGames.PlayMaker.Actions;
using Zenrorel.Core;
using tk2dRuntime.TileMap;
using UnityEngine;

namespace DG.View.Mediator {

    public class ShopMediator : DGBehaviour {

        /// <summary>
        /// Read in Init and used for button layout and worker limits, so Init must run before any
        /// layout or refresh.
        /// </summary>
        private ConfigModel configModel;

        private Transform shopMainMenu;
        private Transform shopContentMenu;

        /// <summary>
        /// Holds only building items with a nonzero BuildingId; CreateShop fills it and
        /// RefreshAvailableBuildings re-sorts it.
        /// </summary>
        private List<ShopItemButtonBehaviour> buildingButtonList;
        /// <summary>
        /// Holds only shield items with a nonzero ShieldId; it is handled the same way by
        /// RefreshAvailableShields.
        /// </summary>
        private List<ShopItemButtonBehaviour> shieldButtonList;

        //workers
        private tk2dUIItem recruitButtonItem;

        public tk2dUIItem backButton;

        /// <summary>
        /// One entry per building or shield category, holding its main button and its item buttons;
        /// worker categories are not added.
        /// </summary>
        private ArrayList<ShopButtonElement> shopMainMenuButtons;
        /// <summary>
        /// Id of the open category, or -1 while the main menu is showing.
        /// </summary>
        private int selectedShopCategory;
        /// <summary>
        /// Found by name in ShowCategory and moved back out when the back button is pressed.
        /// </summary>
        private Transform selectedShopCategoryContent;

        /// <summary>
        /// Cost of the worker item whose index equals the current worker count; it is set while the
        /// worker area is built and compared with diamonds on purchase.
        /// </summary>
        private int nextWorkerPrice;


        void Awake() {
            // "Main" holds the category buttons and "Content" the per-category item areas;
            // CreateShop parents everything under these two.
            shopMainMenu = transform.gameObject.transform.Find("Main");
            shopContentMenu = transform.gameObject.transform.Find("Content");

            // Subscribed for the lifetime of this object and removed again in OnDestroy.
            PopupManager.Instance.Closed += OnClosed;
        }

        public void OnDestroy() {
            PopupManager.Instance.Closed -= OnClosed;
            if (recruitButtonItem != null) {
                recruitButtonItem.OnClick -= ShopWorkerButtonOnClick;
            }
        }

        /// <summary>
        /// Must be called after Awake, because CreateShop parents its content under the transforms
        /// found there.
        /// </summary>
        public void Init() {
            configModel = DataManager.Instance.Get<ConfigModel>();
            IDictionary<int, IItemVO> shopData = DataManager.Instance.Get<GameModel>().Get<ShopVO>();

            shopMainMenuButtons = new ArrayList<ShopButtonElement>(shopData.Count);
            // The lists are created before CreateShop, which clears and then fills them.
            buildingButtonList = new List<ShopItemButtonBehaviour>();
            shieldButtonList = new List<ShopItemButtonBehaviour>();

            CreateShop();

            backButton.OnClick += ShopBackButtonOnClick;
            // Hidden until a category opens.
            backButton.gameObject.SetActive(false);
            selectedShopCategory = -1;

            // Puts every child, including those CreateShop just made, on the popup layer, so this
            // call has to follow CreateShop.
            Utils.Utils.ChangeLayersRecursively(this.transform, "PopupLayer");

            // While tutorial steps remain, the back button is disabled, so the player stays in the
            // category the tutorial opened.
            if (DataManager.Instance.Get<UserModel>().TutorialSteps.Count > 0) {
                backButton.enabled = false;
            }
        }

        #region EVENTS
        void OnClosed(object sender, EventArgs e) {
            // The worker offer popup is requested only if the worker category was open when the
            // popup closed.
            if (selectedShopCategory == ((int) ShopCategory.Worker)) {
                PopupHelper.DisplayOfferPopup(OfferTrigger.WorkerPanelClosed, true);
            }
        }

        private void ShopBackButtonOnClick() {
            // Reverses ShowCategory: the main menu returns to its origin and the open content area
            // is moved out.
            shopMainMenu.localPosition = Vector3.zero;
            selectedShopCategoryContent.MoveOut();
            backButton.gameObject.SetActive(false);
            selectedShopCategory = -1;
        }
        #endregion

        #region MAIN MENU
        private void ShopMainMenuButtonOnClick(tk2dUIItem uiItem) {
            IDictionary<int, IItemVO> shopData = DataManager.Instance.Get<GameModel>().Get<ShopVO>();
            // CreateShop set objectId to ShopVO.id, so this lookup relies on the shop dictionary
            // being keyed by that same id.
            int shopId = uiItem.GetComponent<DGBehaviour>().objectId;
            ShopVO shopVO = (ShopVO) shopData[shopId];

            // Categories with no items, which CreateShop draws with darkened glass, show a
            // negative message instead of opening.
            if (shopVO.Items.Length == 0) {
                DataManager.Instance.Get<GameModel>().DisplayMessage(Language.Get("WF_PANEL_CONTENT_4"), SystemMessageType.Negative);
                return;
            }

            ShowCategory(shopId);
        }
        #endregion

        #region CATEGORIES
        public void ShowCategory(int categoryId) {

            // This switch only logs analytics for each category; a category not listed here opens
            // without an event.
            switch (categoryId) {
                case (int) ShopCategory.Building: {
                        AnalyticsManager.i.LogEventWithStrongHoldLevel(AnalyticsManagerEvents.CITY_Open_BuildPanelEconomy);
                        break;
                    }
                case (int) ShopCategory.Shield: {
                        AnalyticsManager.i.LogEventWithStrongHoldLevel(AnalyticsManagerEvents.CITY_Open_BuildPanelMilitary);
                        break;
                    }
                case (int) ShopCategory.Worker: {
                        AnalyticsManager.i.LogEnterBuildPanelWorkers();
                        break;
                    }
                case (int) ShopCategory.Trap: {
                        AnalyticsManager.i.LogEventWithStrongHoldLevel(AnalyticsManagerEvents.CITY_Open_BuildPanelTraps);
                        break;
                    }
            }

            if (DataManager.Instance.Get<UserModel>().TutorialSteps.Count > 0) {
                ActionManager.i.ShopCategory();
            }

            selectedShopCategory = categoryId;
            backButton.gameObject.SetActive(true);
            // Relies on the "ShopItemsArea" + id naming used by AddShopContent.
            selectedShopCategoryContent = shopContentMenu.Find("ShopItemsArea" + selectedShopCategory);
            shopMainMenu.MoveOut();
            selectedShopCategoryContent.localPosition = new Vector3(0, 0, -20);
        }

        #region BUILDING
        private void ShopBuildingButtonOnClick(tk2dUIItem uiItem) {
            Debug.Log(this + "ShopItemButtonOnClick ");

            if (DataManager.Instance.Get<UserModel>().TutorialSteps.Count > 0) {
                ActionManager.i.ShopCategory();
            }

            // The behaviour sits on the parent of the clicked item, matching how CreateShop finds
            // ShopItemButtonBehaviour in the item prefab's children.
            ShopItem shopItem = uiItem.transform.parent.GetComponent<ShopItemButtonBehaviour>().shopItemData;


            // Kept in a static field, so it outlives this popup, which is closed just below.
            BuildState.selectedBuildingId = shopItem.BuildingId;

            var buildingVO = DataManager.Instance.Get<GameModel>().Get<BuildingVO>(shopItem.BuildingId);
            // Checks the cost of the first level. The build goes ahead only when the result is 1
            // or 0; any other result does nothing here and leaves the popup open.
            var hasEnoughResources = DataManager.Instance.Get<UserModel>().HasEnoughResources(buildingVO.Levels[0].Cost);

            if (hasEnoughResources == 1 || hasEnoughResources == 0) {
                // The popup is closed before the space check, so the no-space info popup opens on
                // its own.
                PopupManager.Instance.CloseButtonClicked();
                TestAvailableSpace(buildingVO.Size, buildingVO.Prefab);
            }
        }
        #endregion

        #region SHIELD
        private void ShopShieldButtonOnClick(tk2dUIItem uiItem) {
            Debug.Log(this + "ShopItemButtonOnClick ");
            ShopItem shopItem = uiItem.transform.parent.GetComponent<ShopItemButtonBehaviour>().shopItemData;
            int shieldId = shopItem.ShieldId;
            ShieldVO shieldVO = DataManager.Instance.Get<GameModel>().Get<ShieldVO>(shieldId);

            int gems = DataManager.Instance.Get<UserModel>().GetResource(Resource.Diamond);

            if (gems >= shieldVO.Price) {
                BuyShieldCommand command = new BuyShieldCommand(shieldId);
                command.Execute();
                PopupManager.Instance.CloseButtonClicked();
            }
            else {
                GameObject popup = (GameObject) Instantiate(Resources.Load("Prefabs/Popups/BuyGemsContent"));
                // Gems are below the price on this branch, so this is the shortfall; for example,
                // 30 gems and a price of 100 give 70.
                int requieredGems = Mathf.Abs(gems - shieldVO.Price);
                popup.GetComponent<BuyGemsContentBehaviour>().Init("BuyShield", requieredGems);
                PopupManager.Instance.ShowPopup("LightPopup", PopupManager.PopupButton.Close, Language.Get("WF_POPUP_TITLE_5"), popup);
            }
        }
        #endregion

        #region WORKER
        private void ShopWorkerButtonOnClick() {
            // The attempt is logged before the diamond check, so both the success and the failure
            // events follow it.
            AnalyticsManager.i.LogWorker(AnalyticsManagerEvents.WORKER_Purchase_Attempt, 0);

            int gems = DataManager.Instance.Get<UserModel>().GetResource(Resource.Diamond);

            // nextWorkerPrice comes from CreateShop, so the price shown and the price checked
            // match until the shop is rebuilt.
            if (gems >= nextWorkerPrice) {
                AnalyticsManager.i.LogWorker(AnalyticsManagerEvents.WORKER_Purchase_Succeed, nextWorkerPrice);

                var command = new RecruitWorkerCommand();
                command.Execute();

                // A successful recruit switches off the starter pack offer.
                DataManager.Instance.Get<UserModel>().ActiveOffer(Offer.StarterPack, false);

                SoundManager.i.PlaySound(SoundManager.i.sfx_mine_gem_02);

                if (DataManager.Instance.Get<UserModel>().TutorialSteps.Count > 0) {
                    ActionManager.i.WorkerRecruited();
                }

                DG.UI.PopupManager.Instance.CloseButtonClicked();
            }
            else {
                AnalyticsManager.i.LogWorker(AnalyticsManagerEvents.WORKER_Purchase_Fail, nextWorkerPrice);

                GameObject popup = (GameObject) Instantiate(Resources.Load("Prefabs/Popups/BuyGemsContent"));
                // Shortfall computed as for shields; for example, a price of 250 with 100 gems
                // asks for 150.
                int requieredGems = Mathf.Abs(gems - nextWorkerPrice);
                popup.GetComponent<BuyGemsContentBehaviour>().Init("BuyWorker", requieredGems);
                PopupManager.Instance.ShowPopup("LightPopup", PopupManager.PopupButton.Close, Language.Get("WF_POPUP_TITLE_5"), popup);
            }
        }
        #endregion
        #endregion

        #region GENERIC FUNCTIONS
        private void TestAvailableSpace(int size, string name) {
            bool blockAvailable = false;
            int newBlockX;
            int newBlockY;
            // The returned coordinates are not used here; only whether a free block of the given
            // size exists matters.
            blockAvailable = DataManager.Instance.Get<MapModel>().GetNextBlockToBuild(size, out newBlockX, out newBlockY);

            if (blockAvailable) {
                // Placing the building continues in the game FSM rather than in this class.
                Gameplay.DungeonGame.FSM.SendEvent("OnShopBuildingButtonClicked");
            } else {
                AnalyticsManager.i.LogMoreSpace(name);

                GameObject popup = (GameObject) Instantiate(Resources.Load("Prefabs/Popups/CreateMoreBlocksInfo"));
                // The size is shown as a square; for example, 3 becomes "3x3".
                popup.transform.Find("InfoLabel").GetComponent<tk2dTextMesh>().text = string.Format(Language.Get("WF_POPUP_CONTENT_14"), (size + "x" + size));
                PopupManager.Instance.ShowPopup("LightPopup", PopupManager.PopupButton.None, Language.Get("WF_POPUP_TITLE_14"), popup);
            }
        }
        #endregion

        #region CREATE SHOP
        private void CreateShop() {
            GameObject shopButtonPrefab = DungeonGameResources.Load<GameObject>(DungeonGameResources.ResourceType.Shop, "ShopMainButton");
            GameObject itemsAreaPrefab = DungeonGameResources.Load<GameObject>(DungeonGameResources.ResourceType.Shop, "ShopItemScrollableArea");
            GameObject workersContentPrefab = DungeonGameResources.Load<GameObject>(DungeonGameResources.ResourceType.Shop, "ShopWorkersContent");
            GameObject itemPrefab = DungeonGameResources.Load<GameObject>(DungeonGameResources.ResourceType.Shop, "ShopItemButton");

            #region SHOP MAIN MENU & ITEMS
            IDictionary<int, IItemVO> shopData = DataManager.Instance.Get<GameModel>().Get<ShopVO>();

            ShopVO shopVO;
            // Clearing makes the tracked lists hold only the buttons created in this pass.
            buildingButtonList.Clear();
            shieldButtonList.Clear();

            foreach (KeyValuePair<int, IItemVO> item in shopData) {
                shopVO = (ShopVO) item.Value;

                var category = (ShopCategory) shopVO.Category;
                // Decoration categories get neither a main button nor a content area.
                if (category == ShopCategory.Decoration) {
                    continue;
                }

                GameObject mainButton = Instantiate(shopButtonPrefab);
                mainButton.name = "ShopMainMenuButton" + shopVO.id;
                mainButton.transform.parent = shopMainMenu;
                tk2dUIItem mainButtonItem = mainButton.GetComponent<tk2dUIItem>();
                mainButtonItem.OnClickUIItem += ShopMainMenuButtonOnClick;
                mainButtonItem.GetComponent<DGBehaviour>().objectId = shopVO.id;
                // During the tutorial only the category with id 0 stays clickable.
                if (shopVO.id != 0 && DataManager.Instance.Get<UserModel>().TutorialSteps.Count > 0) {
                    mainButtonItem.enabled = false;
                }

                ShopButtonElement shopElement = new ShopButtonElement();
                shopElement.mainButton = mainButtonItem;
                shopElement.items = new List<tk2dUIItem>(shopData.Count);

                // Lays the main buttons out in a grid of ShopMainButtonWidthCount columns, 440
                // apart horizontally and 250 apart vertically; with 2 columns, id 3 lands at (220,
                // -175).
                Vector3 position = new Vector3(-220 + 440 * (shopVO.id % configModel.AppConfig.ShopMainButtonWidthCount), 75 - 250 * (shopVO.id / configModel.AppConfig.ShopMainButtonWidthCount), -1.0f);

                mainButton.transform.localPosition = position;
                Transform icon = mainButton.transform.Find("Icon");

                if (shopVO.SpriteName != null) {
                    GameObject spriteIcon = (GameObject) Instantiate(Resources.Load("Prefabs/UI/Shop/" + shopVO.SpriteName));
                    spriteIcon.transform.parent = icon;
                    spriteIcon.transform.localPosition = new Vector3(0, 0, -10);
                } else {
                    icon.gameObject.SetActive(false);
                }

                var glassL = mainButton.transform.Find("GlassBox/GlassL").GetComponent<tk2dSlicedSprite>();
                var glassR = mainButton.transform.Find("GlassBox/GlassR").GetComponent<tk2dSlicedSprite>();

                var notificationBox = mainButton.transform.Find("NotificationBox").GetComponent<NotificationBoxBehaviour>();
                // Off by default; the building and worker cases switch it on when they have
                // something to show.
                notificationBox.Disable();
                
                int itemsLength = shopVO.Items.Length;
                // Empty categories are tinted dark, and clicking them shows a message instead of
                // content.
                if (itemsLength == 0) {
                    glassL.color = new Color(99 / 255f, 67 / 255f, 21 / 255f);
                    glassR.color = new Color(99 / 255f, 67 / 255f, 21 / 255f);
                }


                tk2dTextMesh buttonLabel = mainButton.GetComponentInChildren<tk2dTextMesh>();
                buttonLabel.text = shopVO.LocalizedName();

                ShopItem shopItemData;

                switch (category) {
                    #region BUILDING
                    case ShopCategory.Building: {
                            GameObject itemsContent = AddShopContent(shopVO.id, itemsAreaPrefab);
                            itemsContent.transform.MoveOut();
                            GameObject content = itemsContent.transform.Find("Content").gameObject;
                            // Scroll length starts at 20 and grows by one spacing per item; for
                            // example, 3 items with a spacing of 260 give 800.
                            itemsContent.GetComponent<tk2dUIScrollableArea>().ContentLength = 20;

                            var buildingsList = new List<BuildingVO>();

                            for (int j = 0; j < itemsLength; j++) {
                                shopItemData = shopVO.Items[j];

                                itemsContent.GetComponent<tk2dUIScrollableArea>().ContentLength += configModel.AppConfig.ShopItemButtonSpacingX;

                                GameObject shopItem = Instantiate(itemPrefab);
                                shopItem.name = "ShopItemButton" + shopVO.id + "_" + j;
                                shopItem.transform.parent = content.transform;

                                ShopItemButtonBehaviour buttonBehaviour = shopItem.GetComponentInChildren<ShopItemButtonBehaviour>();
                                buttonBehaviour.shopItemData = shopItemData;
                                shopElement.items.Add(buttonBehaviour.button);

                                // Initial placement by item index; RefreshAvailableBuildings
                                // repositions the tracked buttons just after the loop.
                                position = new Vector3(configModel.AppConfig.ShopItemButtonStartX + configModel.AppConfig.ShopItemButtonSpacingX * j, configModel.AppConfig.ShopItemButtonY, -1.0f);

                                shopItem.transform.localPosition = position;

                                // Items without a building id still get a button, but that button
                                // is not tracked, sorted or given a click handler.
                                if (shopItemData.BuildingId != 0) {
                                    buttonBehaviour.BuildingVO = DataManager.Instance.Get<GameModel>().Get<BuildingVO>(shopItemData.BuildingId);
                                    buildingButtonList.Add(buttonBehaviour);
                                    buildingsList.Add(buttonBehaviour.BuildingVO);
                                }

                                buttonBehaviour.Init();
                            }

                            // Runs inside the loop over categories, so with several building
                            // categories the whole list built so far is re-sorted each time.
                            RefreshAvailableBuildings();

                            shopMainMenuButtons.Add(shopElement);

                            //NOTIFICATIONS
                            var notificationCount = 0;
                            var strongholdLevel = DataManager.Instance.Get<UserModel>().StrongholdLevel;
                            var buildingData = DataManager.Instance.Get<GameModel>().Get<BuildingVO>();
                            foreach (BuildingVO building in buildingsList) {
                                // Each building adds the number allowed at the current stronghold
                                // level minus the number already on the map; for example, 3
                                // allowed and 1 built adds 2.
                                var existingCount = DataManager.Instance.Get<MapModel>().FindBlocksByBuildingId(building.id).Count;
                                var availableCount = 0;
                                // A building without a per-level table counts as 0 allowed and
                                // adds nothing.
                                if (building.ConstructionForStrongholdLevel != null) {
                                    availableCount = building.ConstructionForStrongholdLevel[strongholdLevel];
                                }

                                if (availableCount > 0) {
                                    notificationCount += (availableCount - existingCount);
                                }
                            }
                            if (notificationCount > 0) {
                                notificationBox.SetNumber(notificationCount);
                            } else {
                                notificationBox.Disable();
                            }
                            break;
                        }
                    #endregion

                    #region SHIELD
                    case ShopCategory.Shield: {
                            GameObject itemsContent = AddShopContent(shopVO.id, itemsAreaPrefab);
                            itemsContent.transform.MoveOut();
                            GameObject content = itemsContent.transform.Find("Content").gameObject;
                            itemsContent.GetComponent<tk2dUIScrollableArea>().ContentLength = 20;

                            for (int j = 0; j < itemsLength; j++) {
                                shopItemData = shopVO.Items[j];

                                itemsContent.GetComponent<tk2dUIScrollableArea>().ContentLength += configModel.AppConfig.ShopItemButtonSpacingX;

                                GameObject shopItem = Instantiate(itemPrefab);
                                shopItem.name = "ShopItemButton" + shopVO.id + "_" + j;
                                shopItem.transform.parent = content.transform;

                                ShopItemButtonBehaviour buttonBehaviour = shopItem.GetComponentInChildren<ShopItemButtonBehaviour>();
                                buttonBehaviour.shopItemData = shopItemData;
                                shopElement.items.Add(buttonBehaviour.button);

                                position = new Vector3(configModel.AppConfig.ShopItemButtonStartX + configModel.AppConfig.ShopItemButtonSpacingX * j, configModel.AppConfig.ShopItemButtonY, -1.0f);

                                shopItem.transform.localPosition = position;

                                // As with buildings, an item with a zero shield id gets a button
                                // that is not tracked.
                                if (shopItemData.ShieldId != 0) {
                                    buttonBehaviour.ShieldVO = DataManager.Instance.Get<GameModel>().Get<ShieldVO>(shopItemData.ShieldId);
                                    shieldButtonList.Add(buttonBehaviour);
                                }

                                buttonBehaviour.Init();
                            }

                            RefreshAvailableShields();

                            shopMainMenuButtons.Add(shopElement);
                            break;
                        }
                    #endregion

                    #region WORKER
                    case ShopCategory.Worker: {
                            // Workers use their own content prefab, with a count label and one
                            // button per worker slot instead of a scrollable item list.
                            GameObject itemsContent = AddShopContent(shopVO.id, workersContentPrefab);
                            itemsContent.transform.MoveOut();

                            tk2dTextMesh workersCountTextMesh = itemsContent.transform.Find("WorkersCount").GetComponent<tk2dTextMesh>();
                            var currentWorkersCount = DataManager.Instance.Get<UnitModel>().Workers.Count;
                            workersCountTextMesh.text = Language.Get("WF_PANEL_CONTENT_69") + " " + currentWorkersCount + " / " + configModel.GameConfig.MaxWorkersCount;

                            GameObject itemButtonPrefab = DungeonGameResources.Load<GameObject>(DungeonGameResources.ResourceType.Shop, "WorkerButton");

                            for (int i = 0; i < itemsLength; i++) {
                                shopItemData = shopVO.Items[i];
                                bool enoughCoins;
                                bool highlight = false;
                                string action = string.Empty;
                                // The slot whose index equals the worker count is the next one to
                                // buy: its cost becomes nextWorkerPrice and it is highlighted.
                                // Higher slots show the previous slot's name, and i is at least 1
                                // there, so i - 1 is a valid index. Lower slots are already owned.
                                // With 2 workers and 5 slots, slot 2 is highlighted and slots 3
                                // and 4 show the names of slots 2 and 3.
                                if (i == currentWorkersCount) {
                                    nextWorkerPrice = shopItemData.Cost;
                                    highlight = true;
                                    enoughCoins = false;
                                } else if (i > currentWorkersCount) {
                                    highlight = false;
                                    enoughCoins = true;
                                    action = shopVO.Items[i - 1].LocalizedName();
                                } else {
                                    highlight = false;
                                    enoughCoins = false;
                                }
                                GameObject buttonItem = Instantiate(itemButtonPrefab);
                                buttonItem.GetComponent<WorkerItemButtonBehaviour>().Init(shopItemData, enoughCoins, highlight, action);
                                buttonItem.transform.parent = itemsContent.transform.Find("Content");
                                // Worker buttons sit 175 units apart along x.
                                buttonItem.transform.localPosition = new Vector3(i * 175, 0f, -30);
                                // Every worker button calls the same handler, which buys at
                                // nextWorkerPrice whichever button was clicked.
                                buttonItem.GetComponent<WorkerItemButtonBehaviour>().OnClick += ShopWorkerButtonOnClick;
                            }

                            // A green badge showing 1 appears while another worker can still be
                            // recruited.
                            if (currentWorkersCount < configModel.GameConfig.MaxWorkersCount) {
                                notificationBox.SetNumber(1);
                                notificationBox.GetComponent<tk2dSlicedSprite>().SetSprite("box_notification_green");
                            } else {
                                notificationBox.Disable();
                            }

                            break;
                        }
                    #endregion
                }
            }
            #endregion
        }

        /// <summary>
        /// The "ShopItemsArea" + id name is what ShowCategory searches for.
        /// </summary>
        private GameObject AddShopContent(int id, GameObject prefab) {
            GameObject itemsContent = Instantiate(prefab);
            itemsContent.name = "ShopItemsArea" + id;
            itemsContent.transform.parent = shopContentMenu;
            return itemsContent;
        }

        #endregion

        #region EXTERNAL COMMANDS
        public void RefreshAvailableShields() {
            MapModel mapModel = DataManager.Instance.Get<MapModel>();
            foreach (ShopItemButtonBehaviour itemBehaviour in shieldButtonList) {
                // Removing before adding keeps one subscription per button when this refresh runs
                // more than once.
                itemBehaviour.button.OnClickUIItem -= ShopShieldButtonOnClick;
                itemBehaviour.button.OnClickUIItem += ShopShieldButtonOnClick;
            }

            // Sorts null entries first, then available before unavailable (the operands are
            // swapped so true sorts first), then by ascending required stronghold level.
            shieldButtonList.Sort(delegate(ShopItemButtonBehaviour f1, ShopItemButtonBehaviour f2) {
                if (f1 == null) {
                    return f2 == null ? 0 : -1;
                }

                if (f2 == null) {
                    return 1;
                }

                int result = f2.IsAvailable.CompareTo(f1.IsAvailable);
                if (result != 0) {
                    return result;
                }
                return f1.requieredStrongHoldLevel.CompareTo(f2.requieredStrongHoldLevel);
            });

            for (int i = 0; i < shieldButtonList.Count; ++i) {
                // Overrides the positions set at creation with a fixed 260-unit step at y -45, so
                // the order on screen follows the sort.
                var pos = new Vector3(configModel.AppConfig.ShopItemButtonStartX + 260 * i, -45.0f, -1.0f);
                shieldButtonList[i].gameObject.transform.localPosition = pos;
            }
        }

        public void RefreshAvailableBuildings() {
            MapModel mapModel = DataManager.Instance.Get<MapModel>();
            foreach (ShopItemButtonBehaviour itemBehaviour in buildingButtonList) {
                // Each button's built count and stronghold level are updated before Refresh, so
                // IsAvailable reflects the current map and user.
                itemBehaviour.numberOfBuilding = DataManager.Instance.Get<MapModel>().FindBlocksByBuildingId(itemBehaviour.shopItemData.BuildingId).Count;
                itemBehaviour.strongHoldLevel = DataManager.Instance.Get<UserModel>().StrongholdLevel;
                itemBehaviour.Refresh();
                // Only buttons that are available at refresh time are given the click handler.
                if (itemBehaviour.IsAvailable) {
                    itemBehaviour.button.OnClickUIItem -= ShopBuildingButtonOnClick;
                    itemBehaviour.button.OnClickUIItem += ShopBuildingButtonOnClick;
                }
            }

            // Same ordering as the shield list.
            buildingButtonList.Sort(delegate(ShopItemButtonBehaviour f1, ShopItemButtonBehaviour f2) {
                if (f1 == null) {
                    return f2 == null ? 0 : -1;
                }

                if (f2 == null) {
                    return 1;
                }

                int result = f2.IsAvailable.CompareTo(f1.IsAvailable);
                if (result != 0) {
                    return result;
                }
                return f1.requieredStrongHoldLevel.CompareTo(f2.requieredStrongHoldLevel);
            });

            for (int i = 0; i < buildingButtonList.Count; ++i) {
                var pos = new Vector3(configModel.AppConfig.ShopItemButtonStartX + 260 * i, -45.0f, -1.0f);
                buildingButtonList[i].gameObject.transform.localPosition = pos;
            }
        }
        #endregion
    }

}
