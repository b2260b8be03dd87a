using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Core;
using DG.Gameplay;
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
        private const string Shops = "[" +
            "{'id':0,'Category':0,'Name':'WF_SHOP_0','Items':[{'Name':'WF_PACK_1','PackId':'gems_pack_1','Amount':500,'Price':'4.99','Sprites':['gems_1']}]}," +
            "{'id':1,'Category':1,'Name':'WF_SHOP_1','Items':[" +
            "{'BuildingId':2,'SpriteCollection':'Icons','Sprites':['gold_storage_1'],'SpriteScale':1}," +
            "{'BuildingId':3,'SpriteCollection':'Icons','Sprites':['vault_1'],'SpriteScale':1}]}," +
            "{'id':3,'Category':3,'Name':'WF_SHOP_3','Items':[{'ShieldId':1,'SpriteCollection':'Icons','Sprites':['shield_1'],'SpriteScale':1}]}]";

        // A vault dearer than the gold storage holds
        private const string Vault = "{'id':3,'Prefab':'GoldStorage','Category':2,'ResourceId':1,'Size':1,'Name':'WF_BUILDING_NAME_3'," +
            "'ConstructionForStrongholdLevel':[1,1],'Levels':[{'Health':500,'ConstructionTime':60,'Cost':[0,6000,0,0]}]}";

        private const string Quest = "[{'id':7,'Name':'WF_QUEST_7','Progression':4,'Value':5,'ResourcesReward':[5,100,0,0]}]";

        private readonly Dictionary<string, string> answers = new Dictionary<string, string>();

        public UiTests()
        {
            Host.Reset();
            GameSparksServer.Reset();
            StartScenes.Register(StartScenes.DefaultServerFolder);
            ScreenAssets.Register();

            JObject gameData = Answer("GetGameDataR");
            gameData["Data"]["Shop"] = JArray.Parse(Shops);
            gameData["Data"]["Shields"] = JArray.Parse("[{'id':1,'Name':'WF_SHIELD_1','ShortDescription':'WF_SHIELD_SHORTDESC_1','Price':30}]");
            ((JArray)gameData["Data"]["Buildings"]).Add(JObject.Parse(Vault));
            answers["GetGameDataR"] = gameData.ToString();
            JObject saveGame = Answer("GetSaveGameR");
            saveGame["Data"]["Quests"] = JArray.Parse(Quest);
            answers["GetSaveGameR"] = saveGame.ToString();
            GameSparksServer.Responder = r => answers.ContainsKey(r.Service) ? answers[r.Service] : GameSparksServer.ReadAnswerFile(r);

            StartScenes.Start();
            Assert.True(Host.Run(60f, StartScenes.HomeStateReached));
        }

        private static JObject Answer(string service)
        {
            return JObject.Parse(File.ReadAllText(System.IO.Path.Combine(StartScenes.DefaultServerFolder, service + ".json")));
        }

        private static HudMediator Hud
        {
            get { return (HudMediator)Object.FindObjectOfType(typeof(HudMediator)); }
        }

        private static UserModel User
        {
            get { return DataManager.Instance.Get<UserModel>(); }
        }

        private static GameObject Popup
        {
            get { return PopupManager.Instance.CurrentPopup != null ? PopupManager.Instance.CurrentPopup.gameObject : null; }
        }

        private static List<string> Sent()
        {
            return GameSparksServer.Received.Select(r => r.Service).ToList();
        }

        // The scripts of a kind in a tree
        private static IEnumerable<T> InTree<T>(Transform root)
        {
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
            return InTree<T>(Popup.transform).First(c => c.name == name);
        }

        // The texts the system messages show
        private static List<string> Messages()
        {
            return InTree<tk2dTextMesh>(GameObject.Find("SystemMessage").transform).Where(t => t.gameObject.activeSelf).Select(t => t.text).ToList();
        }

        private static void Click(tk2dUIItem item)
        {
            item.Click();
            Host.Step();
        }

        [Fact]
        public void TheShopRefusesABuildingBeyondTheStorageAndOpensBuildModeForOneThatFits()
        {
            Click(Hud.shopButton);
            Click(Find<tk2dUIItem>("ShopMainMenuButton1"));

            Click(Find<DG.View.ButtonBehaviour.ShopItemButtonBehaviour>("ShopItemButton1_1").button);
            Assert.NotNull(Popup);
            Assert.Contains("WF_ALERT_NEGATIVE_2", Messages().Last());

            Click(Find<DG.View.ButtonBehaviour.ShopItemButtonBehaviour>("ShopItemButton1_0").button);
            Assert.Null(Popup);
            Assert.Equal(2, BuildState.selectedBuildingId);
            Assert.Equal("BuildState", DungeonGame.FSM.ActiveStateName);
        }
    }
}
