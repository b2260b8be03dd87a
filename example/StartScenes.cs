using System;
using System.Reflection;
using DG.Authentication;
using DG.Gameplay;
using DG.Gameplay.Items.Pits;
using DG.Input;
using DG.Managers;
using DG.Stats;
using DG.UI;
using DG.Utils;
using DG.View.Mediator;
using GameSparks;
using PridaTor.AI.PathFinding;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DungeonPark.Example
{
    /// <summary>
    /// Does the part of Unity's scenes and assets for the start: each scene of the start path is built as its scene file
    /// would build it (root objects, their scripts and inspector fields), and the server stand-in answers from a folder.
    /// Tests use the same builders.
    /// </summary>
    public static partial class StartScenes
    {
        public const string PreLoadingScene = "DungeonParkPreLoading";
        public const string LoadingScene = "DungeonParkLoading";
        public const string CleanScene = "DungeonParkCleanScene";
        public const string ManagementScene = "DungeonParkManagement";
        public const string CycleCompleteScene = "DungeonParkCycleComplete";

        /// <summary>
        /// The start's server answers, copied beside the program (and beside the tests that reference it).
        /// </summary>
        public static string DefaultServerFolder
        {
            get { return System.IO.Path.Combine(AppContext.BaseDirectory, "server"); }
        }

        /// <summary>
        /// Registers every scene and prefab of the game (the start's, the screens', the items' and the battle's)
        /// and points the server stand-in at the answers' folder.
        /// </summary>
        public static void Register(string serverFolder)
        {
            GameSparksServer.Folder = serverFolder;

            Host.RegisterScene(PreLoadingScene, BuildPreLoading);
            Host.RegisterScene(LoadingScene, BuildLoading);
            Host.RegisterScene(CleanScene, BuildCleanScene);
            Host.RegisterScene(ManagementScene, BuildManagement);
            Host.RegisterScene(BattleScene, BuildBattle);
            Host.RegisterScene(CycleCompleteScene, BuildCycleComplete);

            RegisterAssets();
            ItemAssets.Register();
            ScreenAssets.Register();
            BattleAssets.Register();
        }

        /// <summary>
        /// The prefabs of the start whose inner objects the code looks up by name.
        /// </summary>
        private static void RegisterAssets()
        {
            // A path block: its main sprite, its two faces and its ground
            GameObject path = Host.NewPrefab("Path");
            GameObject assets = Child(path, "Assets");
            foreach (string sprite in new[] { "MainSprite0", "LeftFace", "RightFace", "Ground" })
            {
                Child(assets, sprite).AddComponent<tk2dSprite>();
            }
            Host.RegisterAsset("Prefabs/Paths/Path", path);

            // The popup content of a cycle that prevents connections
            GameObject preventCycleConnection = Host.NewPrefab("PopupPreventCycleConnectionContent");
            ItemAssets.AddScripts(preventCycleConnection, new[] { typeof(PreventCycleConnectionContentBehaviour) });
            Host.RegisterAsset("Prefabs/Popups/PopupPreventCycleConnectionContent", preventCycleConnection);
        }

        internal static GameObject Child(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>
        /// Loads the first scene, as the player does.
        /// </summary>
        public static void Start()
        {
            Application.LoadLevel(PreLoadingScene);
        }

        /// <summary>
        /// Whether the home scene's game FSM is in GamePlayState.
        /// </summary>
        public static bool HomeStateReached()
        {
            PlayMakerFSM fsm = DungeonGame.FSM;
            return fsm != null && fsm.ActiveStateName == "GamePlayState";
        }

        /// <summary>
        /// DungeonParkPreLoading: the PreLoading script with its prefabs, each prefab carrying its manager's script.
        /// </summary>
        public static void BuildPreLoading()
        {
            GameObject preLoadingObject = new GameObject("PreLoading");
            preLoadingObject.SetActive(false);
            PreLoading preLoading = preLoadingObject.AddComponent<PreLoading>();

            preLoading.CUDLR = Host.NewPrefab("CUDLR");
            preLoading.ExternalAuthenticationManagerPrefab = Prefab<ExternalAuthentication>("ExternalAuthenticationManager");
            preLoading.GameSparksManager = Prefab<GameSparksUnity>("GameSparksManager");
            preLoading.UpsightHelperPrefab = Prefab<UpsightHelper>("UpsightHelper");
            preLoading.AdColonyHelperPrefab = Prefab<AdColonyHelper>("AdColonyHelper");
            preLoading.AdjustPrefab = Prefab<Adjust>("Adjust");
            preLoading.AnalyticsManagerPrefab = Prefab<AnalyticsManager>("AnalyticsManager");
            preLoading.GameManagerPrefab = Prefab<GameManager>("GameManager");

            GameObject soundManagerPrefab = Prefab<SoundManager>("SoundManager");
            SetClips(soundManagerPrefab.GetComponent<SoundManager>());
            preLoading.SoundManagerPrefab = soundManagerPrefab;

            // The popups, which stay across scenes
            SceneObject<PopupManager>(PreLoadingScene, "PopupManager", popupManager =>
            {
                popupManager.popups = new[] { Popup(popupManager, "LightPopup"), Popup(popupManager, "LargePopup") };
            });

            preLoadingObject.SetActive(true);
        }

        /// <summary>
        /// DungeonParkLoading: the loading script.
        /// </summary>
        public static void BuildLoading()
        {
            new GameObject("Loading").AddComponent<DungeonParkLoading>();
        }

        /// <summary>
        /// DungeonParkCleanScene: the script that loads the next scene.
        /// </summary>
        public static void BuildCleanScene()
        {
            new GameObject("CleanScene").AddComponent<DungeonParkCleanScene>();
        }

        /// <summary>
        /// DungeonParkCycleComplete: the end-of-cycle game, which shows the cycle's results.
        /// </summary>
        public static void BuildCycleComplete()
        {
            new GameObject("CycleCompleteGame").AddComponent<CycleCompleteGame>();
        }

        /// <summary>
        /// The cameras, the map gestures and the dungeon of the home and battle scenes.
        /// </summary>
        private static MapGestures BuildCamerasAndMap()
        {
            TagCamera(SceneObject<Camera>("GameCamera"), "MainCamera");
            TagCamera(SceneObject<Camera>("HUDCamera"), "HUDCamera");
            TagCamera(SceneObject<Camera>("PopupCamera"), "PopupCamera");

            MapGestures mapGestures = SceneObject<MapGestures>("MapGestures");

            // The dungeon: 20 x 20 blocks, of which the outer 3 are the margin around the player's 10 x 10 map
            SceneObject<DungeonMap>("Map", map =>
            {
                map.gameObject.tag = "Map";
                map.layers = new[] { new GridLayer() };
                map.mapWidth = 20;
                map.mapHeight = 20;
                map.blockWidth = 128;
                map.blockHeight = 64;
                map.centerTheMap = true;
                map.margin = 3;
                map.activeMargin = 1;
                map.enters = new[] { Directions.Direction.West };

                // Its path finders
                map.gameObject.AddComponent<AStarPathFinder>();
                map.gameObject.AddComponent<HierarchicalAStarPathFinder>();
                map.gameObject.AddComponent<PathFinderManager>();
            });
            return mapGestures;
        }

        /// <summary>
        /// The home scene: the game object with its FSM (DGGameInit, then GamePlayState), the map, the HUD and the cameras.
        /// </summary>
        public static void BuildManagement()
        {
            SceneObject<ActionManager>("ActionManager");
            MapGestures mapGestures = BuildCamerasAndMap();

            HudMediator hud = SceneObject<HudMediator>("HUD");
            SceneObject<BuildingMenu>("BuildingMenu");
            tk2dSprite bg = SceneObject<tk2dSprite>("Background");

            // The game object: its config, the game and its FSM, from DGGameInit to GamePlayState
            SceneObject<DungeonGame>("DungeonGame", game =>
            {
                game.mapGestures = mapGestures;

                DGGameInit gameInit = new DGGameInit();
                gameInit.hudMediator = hud;
                gameInit.Loading = new GameObject("Loading");
                gameInit.bg = bg;

                GamePlayState gamePlay = new GamePlayState();
                gamePlay.bg = bg;

                PlayMakerFSM fsm = game.gameObject.AddComponent<PlayMakerFSM>();
                fsm.AddState("DGGameInit", gameInit);
                fsm.AddState("GamePlayState", gamePlay);
                fsm.AddTransition("DGGameInit", "FINISHED", "GamePlayState");
                fsm.StartState = "DGGameInit";
                AddHomeStates(fsm);
            });
        }

        // An object of the scene, from a blank prefab: asked for its script, it gets blank objects in the script's
        // fields of engine and plug-in types (labels, sprites, buttons); its fields that hold other scripts of the project
        // get objects of their own, as the scene's prefab instances had; then the scene's own settings, before it wakes
        private static T SceneObject<T>(string name, Action<T> setUp = null) where T : Component
        {
            return SceneObject<T>(ManagementScene, name, setUp);
        }

        private static T SceneObject<T>(string scene, string name, Action<T> setUp = null) where T : Component
        {
            GameObject sceneObject = (GameObject)Object.Instantiate(Resources.Load("Scenes/" + scene + "/" + name));
            sceneObject.name = name;
            sceneObject.SetActive(false);
            T component = sceneObject.GetComponent<T>();
            WireProjectFields(component, 0);
            if (setUp != null)
            {
                setUp(component);
            }
            sceneObject.SetActive(true);
            return component;
        }

        private static void WireProjectFields(Component component, int depth)
        {
            foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Type type = field.FieldType;
                if (depth > 1 || field.GetValue(component) != null || !typeof(MonoBehaviour).IsAssignableFrom(type) || type.IsAbstract || !IsProjectType(type))
                {
                    continue;
                }

                GameObject child = (GameObject)Object.Instantiate(Resources.Load("Scenes/Objects/" + type.Name));
                child.name = field.Name;
                child.SetActive(false);
                child.transform.SetParent(component.transform, false);
                Component script = child.GetComponent(type);
                WireProjectFields(script, depth + 1);
                field.SetValue(component, script);
                child.SetActive(true);
            }
        }

        private static bool IsProjectType(Type type)
        {
            string ns = type.Namespace ?? string.Empty;
            return ns == "DG" || ns.StartsWith("DG.") || ns.StartsWith("Zenrorel") || ns.StartsWith("PridaTor");
        }

        // A popup under the popup manager, its OK button with the text that callers can change
        private static GameObject Popup(PopupManager popupManager, string name)
        {
            PopupBehavior popup = SceneObject<PopupBehavior>(PreLoadingScene, name);
            popup.transform.SetParent(popupManager.transform, false);
            Child(Child(popup.okButton.gameObject, "ButtonGraphic"), "Text").AddComponent<tk2dTextMesh>();
            return popup.gameObject;
        }

        private static void TagCamera(Camera camera, string tag)
        {
            camera.gameObject.tag = tag;
            camera.gameObject.AddComponent<tk2dCamera>();
        }

        private static GameObject Prefab<T>(string name) where T : Component
        {
            GameObject prefab = Host.NewPrefab(name);
            prefab.AddComponent<T>();
            return prefab;
        }

        // The SoundManager prefab's clips: one blank clip per field, named after it
        private static void SetClips(SoundManager soundManager)
        {
            foreach (FieldInfo field in typeof(SoundManager).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.FieldType == typeof(AudioClip))
                {
                    AudioClip clip = new AudioClip();
                    clip.name = field.Name;
                    field.SetValue(soundManager, clip);
                }
            }
        }
    }
}
