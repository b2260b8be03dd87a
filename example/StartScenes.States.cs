using System;
using System.Reflection;
using DG.Gameplay;
using DG.Input;
using DG.Managers;
using DG.UI;
using DG.Utils;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using PridaTor.AI.PathFinding;
using UnityEngine;

namespace DungeonPark.Example
{
    /// <summary>
    /// The game FSM's states beyond the start, as the FSM assets had them: moving a building and editing corridors at home,
    /// and the battle scene (battle, visit, barbarian challenge and replay).
    /// </summary>
    public static partial class StartScenes
    {
        public const string BattleScene = "DungeonParkBattle";

        // Home: a tap on a building moves it, the edit button edits the corridors; each comes back to GamePlayState
        // (the shop's build mode is in ScreenAssets). A battle chosen (battle panel, HUD, reports, camps) loads the battle scene
        private static void AddHomeStates(PlayMakerFSM fsm)
        {
            fsm.AddState("EditState", new EditState());
            fsm.AddState("EditState2", ActionFields(new EditState2(), new GameObject("EditHUD")));
            fsm.AddTransition("GamePlayState", "OnBuildingClicked", "EditState");
            fsm.AddTransition("GamePlayState", "OnEditButtonClicked", "EditState2");
            fsm.AddTransition("EditState", "OnEditModeExit", "GamePlayState");
            fsm.AddTransition("EditState2", "OnEditModeExit", "GamePlayState");
            fsm.AddState("GoToBattle", new LoadLevel { levelName = BattleScene });
            fsm.AddTransition("GamePlayState", BattleState.OnBattleMenuButtonClicked, "GoToBattle");
        }

        /// <summary>
        /// The battle scene: the opponent's map, the battle HUD, and the game FSM from DPGBattleInit to the state of the battle type.
        /// Its cameras, map and game object are the same prefabs as the home scene's.
        /// </summary>
        public static void BuildBattle()
        {
            MapGestures mapGestures = BuildCamerasAndMap();

            SceneObject<BuildingMenu>("BuildingMenu");

            // The battle HUD's unit level box: its icon, level and count labels
            GameObject unitLevelBox = Host.NewPrefab("UnitLevelBox");
            unitLevelBox.AddComponent<tk2dSprite>();
            Child(unitLevelBox, "Label").AddComponent<tk2dTextMesh>();
            Child(unitLevelBox, "Count").AddComponent<tk2dTextMesh>();

            // The barbarians' result screen: its four rewards (gems, gold, food, mana)
            GameObject barbarianResult = Host.NewPrefab("BarbarianResultScreen");
            ItemAssets.AddScripts(barbarianResult, new[] { typeof(BarbarianResultScreenBehaviour) });
            BarbarianResultScreenBehaviour resultScreen = barbarianResult.GetComponent<BarbarianResultScreenBehaviour>();
            resultScreen.rewards = new GameObject[4];
            for (int i = 0; i < 4; i++)
            {
                resultScreen.rewards[i] = Child(barbarianResult, "Reward" + i);
            }
            Host.RegisterAsset("Prefabs/Popups/BarbarianResultScreen", barbarianResult);

            GameObject hud = new GameObject("BattleHUD");
            SceneObject<DungeonGame>("DungeonGame", game =>
            {
                game.mapGestures = mapGestures;

                DPGBattleInit battleInit = ActionFields(new DPGBattleInit(), hud);
                BattleGameState battle = new BattleGameState();
                battle.UnitLevelBoxPrefab = unitLevelBox;
                AutoAttackGameState autoAttack = new AutoAttackGameState();
                autoAttack.UnitLevelBoxPrefab = unitLevelBox;

                PlayMakerFSM fsm = game.gameObject.AddComponent<PlayMakerFSM>();
                fsm.AddState("DPGBattleInit", battleInit);
                fsm.AddState("BattleGameState", ActionFields(battle, hud));
                fsm.AddState("VisitGameState", ActionFields(new VisitGameState(), hud));
                fsm.AddState("AutoAttackGameState", ActionFields(autoAttack, hud));
                // the retreat state passes the retreat on to the troops' FSMs
                fsm.AddState("BattleRetreatGameState", new BattleRetreatGameState(), new BroadcastEvent { broadcastEvent = "OnBattleRetreat" });
                fsm.AddState("BattleFinishGameState", ActionFields(new BattleFinishGameState(), hud));
                fsm.AddTransition("DPGBattleInit", battleInit.battleInitializedEvent.Name, "BattleGameState");
                fsm.AddTransition("DPGBattleInit", battleInit.visitInitializedEvent.Name, "VisitGameState");
                fsm.AddTransition("DPGBattleInit", battleInit.autoAttackInitializedEvent.Name, "AutoAttackGameState");
                fsm.AddTransition("DPGBattleInit", battleInit.replayInitializedEvent.Name, "BattleGameState");
                fsm.AddTransition("BattleGameState", "OnBattleRetreat", "BattleRetreatGameState");
                fsm.AddTransition("BattleGameState", "OnBattleFinish", "BattleFinishGameState");
                fsm.AddTransition("BattleRetreatGameState", "OnBattleFinish", "BattleFinishGameState");
                fsm.AddTransition("AutoAttackGameState", "OnBattleFinish", "BattleFinishGameState");
                fsm.AddState("BackHome", new LoadLevel { levelName = ManagementScene });
                fsm.AddTransition("BattleFinishGameState", "OnBattleModeEnd", "BackHome");
                fsm.AddTransition("VisitGameState", "OnVisitModeEnd", "BackHome");
                fsm.StartState = "DPGBattleInit";
            });
        }

        // The scene's objects in an action's fields, as the FSM asset pointed them at the HUD's objects: events named after
        // their field, objects of the HUD for objects and components, blank prefabs for the project's scripts, empty lists
        private static T ActionFields<T>(T action, GameObject hud) where T : FsmStateAction
        {
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Type type = field.FieldType;
                if (field.GetValue(action) != null)
                {
                    continue;
                }
                if (type == typeof(FsmEvent))
                {
                    field.SetValue(action, new FsmEvent(field.Name));
                }
                else if (type == typeof(GameObject))
                {
                    field.SetValue(action, Child(hud, field.Name));
                }
                else if (type == typeof(Transform))
                {
                    field.SetValue(action, Child(hud, field.Name).transform);
                }
                else if (type.IsArray)
                {
                    field.SetValue(action, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (typeof(Component).IsAssignableFrom(type) && IsProjectType(type))
                {
                    field.SetValue(action, ((GameObject)Resources.Load("Prefabs/" + type.Name)).GetComponent(type));
                }
                else if (typeof(Component).IsAssignableFrom(type))
                {
                    field.SetValue(action, Child(hud, field.Name).AddComponent(type));
                }
            }
            return action;
        }
    }
}
