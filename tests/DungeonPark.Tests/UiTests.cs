/*
 * Drives the game's screens end to end from the home scene. The constructor boots the game against
 * a scripted GameSparks server whose answers come from the default server folder, edited in
 * memory. Each test then clicks HUD buttons and popup items, steps the host, and checks three
 * things: the requests sent, what the user model holds and what the screens show. Answers are
 * looked up by service name in the answers dictionary on every request, so a test can add one just
 * before the click that needs it, and services with no entry fall back to their answer files.
 * xUnit builds a new instance for each test, so each test starts from a fresh boot.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Core;
using DG.Gameplay;
using DG.Gameplay.Items;
using DG.Model;
using DG.UI;
using DG.View.Mediator;
using HutongGames.PlayMaker.Actions;
using DungeonPark.Example;
using GameSparks;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace DungeonPark.Tests
{
    // The screens as the player opens them from the home scene: HUD buttons clicked, popups clicked through,
    // answers from the server stand-in (the example's, with a shop, a shield and a quest added).
    public class UiTests
    {
        /// <summary>
        /// Shop 1's first item, ShopItemButton1_0, is the gold storage (BuildingId 2), and its
        /// second, ShopItemButton1_1, is the vault (BuildingId 3). ShopItemButton3_0 is the shield
        /// with ShieldId 1. The starter pack's Amount 250 and Bonus 50 are what the offer later
        /// shows as "250" and "50%".
        /// </summary>
        private const string Shops = "[" +
            "{'id':100,'Category':0,'Name':'WF_SHOP_0','Items':[{'Name':'WF_PACK_1','PackId':'gems_pack_1','Amount':500,'Price':'4.99','Sprites':['gems_1']}," +
            "{'Name':'WF_PACK_STARTER','PackId':'starter_pack','Amount':250,'Bonus':50,'Price':'1.99','IsStarterPack':true}]}," +
            "{'id':1,'Category':1,'Name':'WF_SHOP_1','Items':[" +
            "{'BuildingId':2,'SpriteCollection':'Icons','Sprites':['gold_storage_1'],'SpriteScale':1}," +
            "{'BuildingId':3,'SpriteCollection':'Icons','Sprites':['vault_1'],'SpriteScale':1}]}," +
            "{'id':2,'Category':2,'Name':'WF_SHOP_2','Items':[{'Name':'WF_WORKER_NAME_1','Cost':100},{'Name':'WF_WORKER_NAME_2','Cost':250}]}," +
            "{'id':3,'Category':3,'Name':'WF_SHOP_3','Items':[{'ShieldId':1,'SpriteCollection':'Icons','Sprites':['shield_1'],'SpriteScale':1}]}]";

        // A vault dearer than the gold storage holds
        private const string Vault = "{'id':3,'Prefab':'GoldStorage','Category':2,'ResourceId':1,'Size':1,'Name':'WF_BUILDING_NAME_3'," +
            "'ConstructionForStrongholdLevel':[1,1],'Levels':[{'Health':500,'ConstructionTime':60,'Cost':[0,6000,0,0]}]}";

        // A bastion of 20 places, and a troop that it trains for 50 food
        private const string Bastion = "{'id':4,'Prefab':'Bastion','Category':1,'ProjectileId':-1,'ResourceId':0,'Size':1,'Name':'WF_BUILDING_NAME_4'," +
            "'ConstructionForStrongholdLevel':[1,1],'Levels':[{'Health':0,'Capacity':0,'Cost':[0,0,0,0]},{'Health':500,'Capacity':20,'ConstructionTime':60,'Cost':[0,100,0,0]}]}";

        // (the example's unit 1, researched to level 1, in place of its own)
        private const string Troop = "{'id':1,'HousingSpace':1,'Category':0,'ProjectileId':-1,'RequieredBastionLevel':1,'order':1,'IconSC':'Icons','IconName':'swordsman'," +
            "'PrefabName':'Swordsman','Name':'WF_UNIT_NAME_1','Levels':[{'Health':80,'TrainingTime':20,'Cost':[0,0,50,0]},{'Health':80,'TrainingTime':20,'Cost':[0,0,50,0]}]}";

        // The social building, and two houses to join
        private const string HouseBuilding = "{'id':5,'Prefab':'House','Category':5,'ProjectileId':-1,'Size':1,'Name':'WF_BUILDING_NAME_5'," +
            "'ConstructionForStrongholdLevel':[1,1],'Levels':[{'Health':0,'Capacity':0,'Cost':[0,0,0,0]},{'Health':500,'Capacity':5,'Cost':[0,0,0,0]}]}";

        /// <summary>
        /// Before a house is claimed the HUD shows WF_HOUSE_NAME_0, so id 0 means no house, and
        /// these two are the choices.
        /// </summary>
        private const string Houses = "[{'id':1,'Name':'WF_HOUSE_NAME_1','Description':'WF_HOUSE_DESC_1'},{'id':2,'Name':'WF_HOUSE_NAME_2','Description':'WF_HOUSE_DESC_2'}]";

        /// <summary>
        /// The quest stands at 4 of 5, shown as "4 / 5". Its reward array adds 5 diamonds and 100
        /// gold, so claiming it takes 40 diamonds to 45 and 1200 gold to 1300.
        /// </summary>
        private const string Quest = "[{'id':7,'Name':'WF_QUEST_7','Progression':4,'Value':5,'ResourcesReward':[5,100,0,0]}]";

        /// <summary>
        /// These are the texts the server returns, keyed by service name, which the constructor and
        /// the tests fill before the request is made.
        /// </summary>
        private readonly Dictionary<string, string> answers = new Dictionary<string, string>();

        public UiTests()
        {
            // The host and the server are reset before the folder is registered, so nothing from
            // an earlier test leaks in.
            Host.Reset();
            GameSparksServer.Reset();
            StartScenes.Register(StartScenes.DefaultServerFolder);

            // Game data is parsed, patched and serialized back into answers, so the edited text is
            // what the game receives.
            JObject gameData = Answer("GetGameDataR");
            gameData["Data"]["Shop"] = JArray.Parse(Shops);
            gameData["Data"]["Shields"] = JArray.Parse("[{'id':1,'Name':'WF_SHIELD_1','ShortDescription':'WF_SHIELD_SHORTDESC_1','Price':30}]");
            ((JArray)gameData["Data"]["Buildings"]).Add(JObject.Parse(Vault));
            ((JArray)gameData["Data"]["Buildings"]).Add(JObject.Parse(Bastion));
            // The first unit is replaced, not appended, so the bastion offers exactly one troop.
            gameData["Data"]["Units"][0] = JObject.Parse(Troop);
            ((JArray)gameData["Data"]["Buildings"]).Add(JObject.Parse(HouseBuilding));
            gameData["Data"]["Houses"] = JArray.Parse(Houses);
            // The gold storage's next level needs a stronger stronghold
            JArray storageLevels = (JArray)gameData["Data"]["Buildings"][1]["Levels"];
            // The clone is taken after the requirement is set, so the appended level carries the
            // same stronghold requirement.
            storageLevels[1]["requiredStrongholdLevel"] = 2;
            storageLevels.Add(storageLevels[1].DeepClone());
            answers["GetGameDataR"] = gameData.ToString();
            // The resource arrays in these answers are ordered diamonds, gold, food, as the tests
            // read them; the starting account has 40 diamonds, 1200 gold and 800 food.
            JObject saveGame = Answer("GetSaveGameR");
            saveGame["Data"]["Quests"] = JArray.Parse(Quest);
            // The starter pack is offered when the workers' shop closes
            saveGame["Data"]["Offers"] = JArray.Parse("[{'id':0,'Active':true,'Triggers':[1]}]");
            ((JArray)saveGame["Data"]["Map"]["Blocks"]).Add(JObject.Parse("{'X':5,'Y':7,'Path':true,'Building':{'Id':4,'Level':1,'EndConstructionTime':0}}"));
            ((JArray)saveGame["Data"]["Map"]["Blocks"]).Add(JObject.Parse("{'X':5,'Y':6,'Path':true,'Building':{'Id':5,'Level':1,'EndConstructionTime':0}}"));
            // The workers live in the social building: none here (the example's data has no worker unit)
            saveGame["Data"]["Map"]["Workers"] = 0;
            answers["GetSaveGameR"] = saveGame.ToString();
            // Houses open from the first stronghold level
            JObject config = Answer("GetGameConfigR");
            // With houses opening at stronghold level 1, the house button works from the start.
            config["Data"]["HouseNeededStrongholdLevel"] = 1;
            answers["GetGameConfigR"] = config.ToString();
            JObject device = Answer("DeviceAuthenticationRequest");
            // The current cycle ends in 2 days and 3 hours and a half
            device["Data"]["Cycle"] = JObject.Parse("{'Id':3,'EndTime':1700185400,'PlayerRewards':[500],'HouseRewards':[200]}");
            answers["DeviceAuthenticationRequest"] = device.ToString();
            // The lambda runs on every request, so entries a test adds after boot are still picked
            // up.
            GameSparksServer.Responder = r => answers.ContainsKey(r.Service) ? answers[r.Service] : GameSparksServer.ReadAnswerFile(r);

            Language.SwitchLanguage(LanguageCode.EN);
            // Sound and music on, as a new install has them
            PlayerConfig.Instance.Sound = true;
            PlayerConfig.Instance.Music = true;
            StartScenes.Start();
            // The host runs until the home state is reached, for at most 60 seconds; a false
            // result fails every test at construction.
            Assert.True(Host.Run(60f, StartScenes.HomeStateReached));
        }

        private static JObject Answer(string service)
        {
            // The file is read fresh on each call, so edits made here never touch the folder.
            return JObject.Parse(File.ReadAllText(System.IO.Path.Combine(StartScenes.DefaultServerFolder, service + ".json")));
        }

        private static HudMediator Hud
        {
            // It is looked up on every use, so it always returns the HUD currently in the scene.
            get { return (HudMediator)Object.FindObjectOfType(typeof(HudMediator)); }
        }

        private static UserModel User
        {
            get { return DataManager.Instance.Get<UserModel>(); }
        }

        private static GameObject Popup
        {
            // This is null when no popup is open, which the tests use to tell that a click closed
            // it.
            get { return PopupManager.Instance.CurrentPopup != null ? PopupManager.Instance.CurrentPopup.gameObject : null; }
        }

        private static List<string> Sent()
        {
            // These are service names in the order the server received them; tests skip a count
            // taken earlier to see only the later requests.
            return GameSparksServer.Received.Select(r => r.Service).ToList();
        }

        // A value of the last request sent
        private static object LastSent(string key)
        {
            // Numbers in request data come back as long, so the tests compare with 1L, 2L and 7L.
            return GameSparksServer.Received.Last().Data.BaseData[key];
        }

        // The scripts of a kind in a tree
        private static IEnumerable<T> InTree<T>(Transform root)
        {
            // The root's own components come first, then each child's subtree in turn, depth
            // first. Concat keeps this lazy, so nothing is collected until the result is
            // enumerated.
            IEnumerable<T> found = root.gameObject.GetComponents<T>();
            for (int i = 0; i < root.childCount; i++)
            {
                found = found.Concat(InTree<T>(root.GetChild(i)));
            }
            return found;
        }

        // The item named so in the open popup
        private static T Find<T>(string name) where T : Component
        {
            // First throws if no component of that name is in the popup, which fails the test at
            // the lookup.
            return InTree<T>(Popup.transform).First(c => c.name == name);
        }

        // The texts the system messages show
        private static List<string> Messages()
        {
            // Only active text meshes count, so hidden messages drop out; the newest message is
            // taken with Last.
            return InTree<tk2dTextMesh>(GameObject.Find("SystemMessage").transform).Where(t => t.gameObject.activeSelf).Select(t => t.text).ToList();
        }

        private static T Shown<T>() where T : Component
        {
            // Single throws on none or on more than one, so it also asserts that exactly one such
            // component is in the popup.
            return InTree<T>(Popup.transform).Single();
        }

        // The clips the sound manager plays
        private static List<AudioClip> Playing()
        {
            // This lists the clips of the sound manager's playing sources, so muted music or sound
            // drops out of the list.
            return SoundManager.i.gameObject.GetComponents<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip).ToList();
        }

        private static void Click(tk2dUIItem item)
        {
            // One host step follows each click, so the UI has handled it before the test checks
            // anything.
            item.Click();
            Host.Step();
        }

        [Fact]
        public void TheShopRefusesABuildingBeyondTheStorageAndOpensBuildModeForOneThatFits()
        {
            // The second shop button opens shop 1, the buildings.
            Click(Hud.shopButton);
            Click(Find<tk2dUIItem>("ShopMainMenuButton1"));

            // The vault costs 6000 gold, more than the 5000 the storage holds. The popup stays
            // open and a negative alert is shown.
            Click(Find<DG.View.ButtonBehaviour.ShopItemButtonBehaviour>("ShopItemButton1_1").button);
            Assert.NotNull(Popup);
            Assert.Contains("WF_ALERT_NEGATIVE_2", Messages().Last());

            // The gold storage fits, so the shop closes and the game enters build mode for
            // building id 2.
            Click(Find<DG.View.ButtonBehaviour.ShopItemButtonBehaviour>("ShopItemButton1_0").button);
            Assert.Null(Popup);
            Assert.Equal(2, BuildState.selectedBuildingId);
            Assert.Equal("BuildState", DungeonGame.FSM.ActiveStateName);
        }
    
        [Fact]
        public void ClosingTheWorkersShopOffersTheStarterPack()
        {
            Click(Hud.shopButton);
            Click(Find<tk2dUIItem>("ShopMainMenuButton2"));
            // The save game sets Workers to 0, so the label reads "0 / " followed by the
            // configured maximum.
            Assert.Equal("WF_PANEL_CONTENT_69 0 / " + DataManager.Instance.Get<ConfigModel>().GameConfig.MaxWorkersCount, Find<tk2dTextMesh>("WorkersCount").text);

            // The save's active offer has trigger 1, and closing this shop fires it, so the
            // starter pack popup opens.
            Click(Popup.GetComponent<PopupBehavior>().closeButton);

            StarterPackContentBehaviour offer = Shown<StarterPackContentBehaviour>();
            Assert.Equal("250", offer.gemsLbl.text);
            Assert.Equal("50%", offer.bonusLbl.text);
        }

        [Fact]
        public void AShieldBoughtWithGemsIsSentToTheServer()
        {
            // The answer's diamonds are 10, that is 40 minus the shield's price of 30.
            answers["BuyShieldR"] = "{'Success':true,'Data':{'ImmunityTime':86400,'Resources':[10,1200,800,300]}}";

            Click(Hud.shieldButton);
            Click(Find<DG.View.ButtonBehaviour.ShopItemButtonBehaviour>("ShopItemButton3_0").button);

            Assert.Null(Popup);
            // Clicking the shield buys it directly with no confirming popup; the request carries
            // the shield's id.
            Assert.Equal(1L, LastSent("shieldId"));
            // The diamonds change only once the answer arrives, so the test waits up to one second
            // for them.
            Assert.True(Host.Run(1f, () => User.GetResource(Resource.Diamond) == 10));
        }

        [Fact]
        public void AGemPackPurchaseMeetsTheUnpaidAnswer()
        {
            Click(Hud.buyGemsButton);
            // The count is taken after the popup opened, so only the purchase's own requests are
            // inspected.
            int sent = GameSparksServer.Received.Count;
            // Only one shop item button is in this popup, or Single fails.
            Click(Shown<DG.View.ButtonBehaviour.ShopItemButtonBehaviour>().button);
            Host.Run(1f);

            // The popup stays open, diamonds stay at 40 and the user is not marked paying. Only
            // LogR requests follow the click.
            Assert.NotNull(Popup);
            Assert.Equal(40, User.GetResource(Resource.Diamond));
            Assert.False(User.IsPayingUser);
            Assert.DoesNotContain(Sent().Skip(sent), s => s != "LogR");
        }

        [Fact]
        public void ACompletedQuestIsClaimedAndPaysItsReward()
        {
            // Neither answer carries resources, so the reward checked below must come from the
            // quest's own ResourcesReward.
            answers["ClaimQuestR"] = "{'Success':true,'Data':{'NewQuests':[]}}";
            answers["QuestsViewedR"] = "{'Success':true,'Data':{}}";
            Click(Hud.questsButton);
            DG.UI.Panels.Components.QuestPanelItemBehaviour row = InTree<DG.UI.Panels.Components.QuestPanelItemBehaviour>(Shown<DG.UI.Panels.QuestsPanelBehaviour>().content).Single();
            // The title and the progress read Progression over Value: 4 / 5.
            Assert.Equal("WF_QUEST_7 4 / 5", row.title.text + " " + row.progressLabel.text);

            // The pushed message completes the quest, and one step applies it; the claim panel
            // then exists in the scene.
            GameSparksServer.PushScriptMessage("QUEST_UPDATE", "{'id':7,'Progression':5,'Value':5,'Completed':true}");
            Host.Step();
            Assert.True(User.Quests[0].Completed);
            DG.UI.Panels.ClaimQuestPanelBehaviour claim = (DG.UI.Panels.ClaimQuestPanelBehaviour)Object.FindObjectOfType(typeof(DG.UI.Panels.ClaimQuestPanelBehaviour));

            Click(claim.button);

            Assert.Equal("ClaimQuestR", Sent().Last());
            Assert.Equal(7L, LastSent("questId"));
            // Gold goes from 1200 to 1300 and diamonds from 40 to 45, exactly the quest reward.
            Assert.True(Host.Run(1f, () => User.GetResource(Resource.Gold) == 1300));
            Assert.Equal(45, User.GetResource(Resource.Diamond));
            Assert.True(User.Quests[0].Claimed);
        }

        [Fact]
        public void APromoCodeIsRedeemedAndTheGainShown()
        {
            // Switching language again after registering the asset makes the EN texts include the
            // format string.
            Host.RegisterAsset("Languages/EN", new TextAsset("WF_ALERT_POSITIVE_17=You got {0} gems"));
            Language.SwitchLanguage(LanguageCode.EN);
            // The answer sets diamonds to 65, and the message reports the gain 65 - 40 = 25.
            answers["RedeemACodeR"] = "{'Success':true,'Data':{'Resources':[65,1200,800,300]}}";

            Click(Hud.settingsButton);
            Click(Shown<SettingsPanelBehaviour>().promoButton);
            PromoContentBehaviour promo = Shown<PromoContentBehaviour>();
            // The input text is set directly, and the OK button sends it as "code".
            promo.input.Text = "DUNGEON";
            Click(promo.okButton);

            Assert.Equal("DUNGEON", LastSent("code"));
            // The popup closes once the answer is handled, within a second.
            Assert.True(Host.Run(1f, () => Popup == null));
            Assert.Equal("You got 25 gems", Messages().Last());
            Assert.Equal(65, User.GetResource(Resource.Diamond));
        }

        [Fact]
        public void TheUpgradePanelRefusesBelowTheRequiredStrongholdLevel()
        {
            // This is the gold storage, whose next level now needs stronghold level 2.
            Block storage = DataManager.Instance.Get<MapModel>().BuildingsByCategory[BuildingCategory.Storage][0];
            storage.Building.GetComponent<BuildingMainComponent>().Select();
            Click(((BuildingMenu)Object.FindObjectOfType(typeof(BuildingMenu))).upgradeButton);

            DG.UI.Panels.BuildingUpgradePanelBehaviour panel = Shown<DG.UI.Panels.BuildingUpgradePanelBehaviour>();
            // Because the requirement is unmet, the panel shows the negative alert and hides the
            // upgrade box.
            Assert.Equal("WF_ALERT_NEGATIVE_3", panel.upgradeNotPossibleLabel.text);
            Assert.False(panel.upgradeBox.activeSelf);
            int sent = GameSparksServer.Received.Count;
            // Clicking upgrade anyway sends no request, as the unchanged count shows.
            Click(panel.upgradeButton);
            Assert.Equal(sent, GameSparksServer.Received.Count);
        }

        [Fact]
        public void ATroopOrderedAtTheBastionIsSentQueuedAndCancelled()
        {
            // Both answers are empty, so the food changes checked below are made locally.
            answers["TrainTroopsR"] = answers["CancelTroopsTrainingR"] = "{'Success':true,'Data':{}}";
            // This bastion is the level 1 block placed at 5,7 in the constructor, with a capacity
            // of 20.
            Block bastion = DataManager.Instance.Get<MapModel>().BuildingsByCategory[BuildingCategory.Bastion][0];
            bastion.Building.GetComponent<BuildingMainComponent>().Select();
            Click(((BuildingMenu)Object.FindObjectOfType(typeof(BuildingMenu))).trainButton);

            DG.UI.Panels.BastionProduceTroopsPanelBehaviour panel = Shown<DG.UI.Panels.BastionProduceTroopsPanelBehaviour>();
            DG.View.ButtonBehaviour.TrainUnitButtonBehaviour troop = Shown<DG.View.ButtonBehaviour.TrainUnitButtonBehaviour>();
            // The troop's price is the 50 food in its level cost.
            Assert.Equal("50", troop.priceLbl.text);
            Click(troop.button);

            Assert.Equal("TrainTroopsR", Sent().Last());
            Assert.Equal(1L, LastSent("unitId"));
            // Ordering takes 50 food at once: 800 - 50 = 750.
            Assert.Equal(750, User.GetResource(Resource.Food));
            // The queue is drawn from the next frame on
            Host.Step();
            // One troop of housing space 1 shows as "x1" and fills 1 of the bastion's 20 places.
            Assert.Equal("x1", panel.queuedUnits[0].countLabel.text);
            Assert.Equal("WF_STAT_NAME_3 1/20", panel.capacityLabel.text);

            // Removing the queued troop sends the cancel, refunds the 50 food back to 800 and
            // empties the training queue.
            Click(panel.queuedUnits[0].removeButton);
            Assert.Equal("CancelTroopsTrainingR", Sent().Last());
            Assert.Equal(800, User.GetResource(Resource.Food));
            Assert.Empty(bastion.Building.GetComponent<TrainComponent>().queue);
        }

        [Fact]
        public void AHouseChosenIsClaimedAndShownOnTheHud()
        {
            // The answer's resources are unchanged, so claiming a house costs nothing here.
            answers["ClaimHouseR"] = "{'Success':true,'Data':{'Resources':[40,1200,800,300]}}";

            Click(Hud.houseButton);
            DG.UI.Panels.JoinHousePanelBehaviour panel = Shown<DG.UI.Panels.JoinHousePanelBehaviour>();
            // The select button stays hidden until a house is picked.
            Assert.False(panel.selectButton.gameObject.activeSelf);
            // The icon with id 2 is picked, and its name and description fill the panel.
            Click(InTree<DG.UI.Panels.Components.HouseIconBehaviour>(panel.content).Single(icon => icon.vo.id == 2).button);
            Assert.Equal("WF_HOUSE_NAME_2", panel.nameTextMesh.text);
            Assert.Equal("WF_HOUSE_DESC_2", panel.description.text);
            Click(panel.selectButton);

            // Claiming sends the house's id, stores it on the user, closes the popup and puts the
            // house name on the HUD.
            Assert.Equal("ClaimHouseR", Sent().Last());
            Assert.Equal(2L, LastSent("houseId"));
            Assert.Equal(2, User.HouseId);
            Assert.Null(Popup);
            Assert.Equal("WF_HOUSE_NAME_2", Hud.playerHouseLabel.text);
        }

        [Fact]
        public void TheLeaderboardShowsTheRowsTheServerAnswered()
        {
            answers["GetUsersLeaderboardR"] = "{'Success':true,'Data':{" +
                "'CurrentUser':{'userId':'example-user','rank':12,'userName':'Example Keeper','trophies':120}," +
                "'Users':[{'userId':'u1','rank':1,'userName':'Ann','trophies':900},{'userId':'u2','rank':2,'userName':'Bob','trophies':800}]}}";

            Click(Hud.trophiesButton);
            // The popup opens only after the leaderboard answer arrives, so the test waits for it.
            Assert.True(Host.Run(1f, () => Popup != null));

            DG.UI.Panels.LeaderboardPanelBehaviour panel = Shown<DG.UI.Panels.LeaderboardPanelBehaviour>();
            // The panel's own item is skipped, and the remaining rows are compared in tree order.
            List<string> rows = InTree<DG.UI.Panels.Components.LeaderboardPanelItemBehaviour>(Popup.transform)
                .Where(row => row != panel.item).Select(row => row.rank.text + " " + row.playerName.text + " " + row.number.text).ToList();
            // The listed users come first in their answer order, and the current user's row, rank
            // 12, comes last.
            Assert.Equal(new[] { "1 Ann 900", "2 Bob 800", "12 Example Keeper 120" }, rows);

            // A past cycle whose best player has no house shows the cycle's best house
            answers["GetCyclesLeaderboardR"] = "{'Success':true,'Data':{'Cycles':[{'CycleId':3,'BestPlayerName':'Ann','BestPlayerHouseId':1,'BestHouseId':1}," +
                "{'CycleId':2,'BestPlayerName':'Cid','BestPlayerHouseId':0,'BestHouseId':2}]}}";
            // The cycles tab sends a new request; the test waits for a row naming Cid.
            Click(panel.topCyclesButton);
            Assert.True(Host.Run(1f, () => InTree<DG.UI.Panels.Components.LeaderboardPanelItemBehaviour>(Popup.transform).Any(row => row.playerName.text == "Cid")));
            DG.UI.Panels.Components.LeaderboardPanelItemBehaviour cycle = InTree<DG.UI.Panels.Components.LeaderboardPanelItemBehaviour>(Popup.transform).Single(row => row.playerName.text == "Cid");
            // Cid's cycle has BestPlayerHouseId 0, so the row shows the cycle's best house, 2,
            // instead.
            Assert.Equal("WF_HOUSE_NAME_2", cycle.cycleHouseName.text);
        }
        [Fact]
        public void TheHudShowsTheAccountAndPulsesOnTheResourcesEarned()
        {
            // The pushed update raises diamonds 40 to 50 and gold 1200 to 1300 and leaves food at
            // 800.
            GameSparksServer.PushScriptMessage("MAP_UPDATE_RESOURCES", "{'Resources':[50,1300,800,300]}");
            Host.Step();

            Assert.Equal("50", Hud.diamondAmountText.text);
            // Thousands are grouped with a space, and the gold bar fills 1300 / 5000 = 0.26.
            Assert.Equal("1 300", Hud.goldBar.currentResourcesAmountTextMesh.text);
            Assert.Equal("Max: 5 000", Hud.goldBar.maxResourcesAmountTestMesh.text);
            Assert.Equal(0.26f, Hud.goldBar.progressBar.Value, 3);
            Assert.Equal("120", Hud.trophiesLabel.text);
            Assert.Equal("Example Keeper", Hud.playerNameText.text);
            // With no house claimed the label shows house 0.
            Assert.Equal("WF_HOUSE_NAME_0", Hud.playerHouseLabel.text);
            Assert.Equal("WF_GENERAL_UI_20", Hud.shieldValueLabel.text);
            // The gems and the gold earned pulse, the food kept does not
            Assert.True(Hud.goldBar.transform.localScale.x > 1f);
            Assert.True(Hud.diamondAmountText.transform.parent.localScale.x > 1f);
            Assert.Equal(1f, Hud.foodBar.transform.localScale.x);
        }

        [Fact]
        public void TheSettingsSwitchMusicSoundAndLanguage()
        {
            Host.RegisterAsset("Languages/FR", new TextAsset("WF_PANEL_TITLE_6=Options"));
            // At boot both the music clip and the ambient loop play.
            Assert.Equal(new[] { SoundManager.i.music_manage, SoundManager.i.ambient_loop }, Playing());

            Click(Hud.settingsButton);
            SettingsPanelBehaviour settings = Shown<SettingsPanelBehaviour>();
            Assert.True(settings.musicButton.IsOn && settings.soundButton.IsOn);
            // The toggles are set directly instead of clicked; one step lets the config and the
            // sound manager follow.
            settings.musicButton.IsOn = false;
            settings.soundButton.IsOn = false;
            Host.Step();

            Assert.False(PlayerConfig.Instance.Music);
            Assert.False(PlayerConfig.Instance.Sound);
            Assert.Empty(Playing());

            // Sound alone brings back the ambient loop without the music, which stays off.
            settings.soundButton.IsOn = true;
            Assert.Equal(new[] { SoundManager.i.ambient_loop }, Playing());

            // The French button switches language; reopening the settings shows the title from the
            // registered FR asset.
            Click(settings.frButton);
            Click(Hud.settingsButton);
            Assert.Equal(LanguageCode.FR, Language.CurrentLanguage());
            Assert.Equal("Options", Popup.GetComponent<PopupBehavior>().titleTextMesh.text);
        }

        [Fact]
        public void TheWorldEndShowsTheCycleRewardsAndTimeLeft()
        {
            Click(Hud.cycleButton);

            // The rewards come from the cycle in the authentication answer: 500 for the player and
            // 200 for the house.
            DG.UI.Panels.WorldEndPanelBehaviour panel = Shown<DG.UI.Panels.WorldEndPanelBehaviour>();
            Assert.Equal("500", panel.playerRewardLabel.text);
            Assert.Equal("200", panel.houseRewardLabel.text);
            // The time left shows days and whole hours only, so 2 days 3 and a half hours reads
            // "2d 3h".
            Assert.Equal("2d 3h", panel.remainingTimeLabel.text);
        }
    }
}
