using System.Reflection;
using DG.UI.Panels;
using DG.UI.Panels.Components;
using DG.UI.ResultScreen;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;

namespace DungeonPark.Example
{
    /// <summary>
    /// The battle graphs of the items' FSMs, as the FSM assets had them: a troop's attack behaviour and a tower's defence.
    /// Each state is named after its action and each transition after the event that the action sends.
    /// Also the inner objects of the result screen, the home HUD's battle panel and the battle HUD's unit buttons, and the
    /// battle scene's system messages.
    /// Registered after ItemAssets, whose prefabs they go on.
    /// </summary>
    public static class BattleAssets
    {
        public static void Register()
        {
            AttackBehaviour((GameObject)Resources.Load("Prefabs/Units/Swordsman"));
            TowerBehaviour((GameObject)Resources.Load("Prefabs/Buildings/Tower"));
            ResultScreen();
            BattlePanel();
            UnitButtons();
            Host.RegisterScene(StartScenes.BattleScene, () =>
            {
                StartScenes.BuildBattle();
                ScreenAssets.SystemMessages(StartScenes.BattleScene);
            });
        }

        // The result screen's rewards (gems, gold, food, mana, trophies), its banners, the icon of a casualty, and the
        // next button's price
        private static void ResultScreen()
        {
            GameObject prefab = (GameObject)Resources.Load("Prefabs/UI/ResultScreen");
            ResultScreenBehaviour screen = prefab.GetComponent<ResultScreenBehaviour>();
            screen.rewards = new GameObject[5];
            for (int i = 0; i < screen.rewards.Length; i++)
            {
                screen.rewards[i] = StartScenes.Child(prefab, "Reward" + i);
            }
            screen.bannerSprites = new tk2dClippedSprite[0];
            screen.unitIcon = ((GameObject)Resources.Load("Prefabs/UI/UnitInfoIcon")).GetComponent<UnitInfoIconBehaviour>();
            screen.unitIcon.transform.SetParent(prefab.transform, false);
            // the next button's price, hidden when the next battle is free
            screen.nextAmountLabel.transform.SetParent(StartScenes.Child(screen.nextButton.gameObject, "NextPrice").transform, false);
            Host.RegisterAsset("Prefabs/UI/ResultScreen", prefab);
        }

        // The battle panel of the home HUD: the PVP price's box (hidden below the stronghold level that PVP needs), the PVE
        // level item's rewards (gems, gold, food, mana), and the item that the PVP house chooser copies for each house
        private static void BattlePanel()
        {
            GameObject panel = (GameObject)Resources.Load("Scenes/Objects/BattlePanelBehaviour");
            panel.GetComponent<BattlePanelBehaviour>().priceLabel.transform.SetParent(StartScenes.Child(panel, "PVPPrice").transform, false);
            Host.RegisterAsset("Scenes/Objects/BattlePanelBehaviour", panel);

            GameObject item = (GameObject)Resources.Load("Scenes/Objects/BattlePanelItemBehaviour");
            BattlePanelItemBehaviour level = item.GetComponent<BattlePanelItemBehaviour>();
            level.rewards = new GameObject[4];
            for (int i = 0; i < level.rewards.Length; i++)
            {
                level.rewards[i] = StartScenes.Child(item, "Reward" + i);
            }
            Host.RegisterAsset("Scenes/Objects/BattlePanelItemBehaviour", item);

            GameObject house = Host.NewPrefab("BattlePanelHouseItem");
            ItemAssets.AddScripts(house, new[] { typeof(BattlePanelHouseItemBehaviour) });
            ((GameObject)Resources.Load("Scenes/Objects/BattlePanelSelectHouseBehaviour")).GetComponent<BattlePanelSelectHouseBehaviour>().itemPrefab =
                house.GetComponent<BattlePanelHouseItemBehaviour>();
        }

        // The battle HUD's unit buttons (troops and dragons): the graphic that blinks when no troop of the kind is left
        private static void UnitButtons()
        {
            foreach (string path in new[] { "Prefabs/UnitButtonBehaviour", "Prefabs/BattleMenu/DragonButton" })
            {
                GameObject button = (GameObject)Resources.Load(path);
                StartScenes.Child(button, "ButtonGraphic").AddComponent<tk2dSprite>();
                Host.RegisterAsset(path, button);
            }
        }

        // A troop sent in by the attacker: it finds the closest building, waits its turn beside it and attacks;
        // when attacked or near an enemy it follows and attacks that enemy; when its target falls it looks again;
        // on the battle's retreat it walks back to the closest exit, where it counts as retreated
        private static void AttackBehaviour(GameObject unit)
        {
            PlayMakerFSM fsm = unit.GetComponent<PlayMakerFSM>();
            AttackBehaviourWaitTimeSpreaderAction spreader = Events(new AttackBehaviourWaitTimeSpreaderAction());
            spreader.spreadTime = new FsmFloat();
            fsm.AddState("AttackBehaviourFindTarget", Events(new AttackBehaviourFindTargetAction()));
            fsm.AddState("AttackBehaviourWaitTimeSpreader", spreader, new Wait { time = spreader.spreadTime });
            fsm.AddState("AttackBehaviourFollowTarget", Events(new AttackBehaviourFollowTargetAction()));
            fsm.AddState("AttackBehaviourAttack", Events(new AttackBehaviourAttackAction()));
            fsm.AddState("AttackBehaviourRetreat", new AttackBehaviourRetreatAction());

            fsm.AddTransition("Idle", "UNIT ATTACK BEHAVIOUR", "AttackBehaviourFindTarget");
            Transitions(fsm, "AttackBehaviourFindTarget", "moveCompletedEvent", "AttackBehaviourWaitTimeSpreader", "targetReachedEvent",
                "AttackBehaviourWaitTimeSpreader", "targetDestroyedEvent", "AttackBehaviourFindTarget", "attackedEvent", "AttackBehaviourFollowTarget",
                "enemyInAttackRangeEvent", "AttackBehaviourAttack");
            Transitions(fsm, "AttackBehaviourWaitTimeSpreader", "FINISHED", "AttackBehaviourAttack", "attackedEvent", "AttackBehaviourFollowTarget");
            Transitions(fsm, "AttackBehaviourFollowTarget", "moveCompletedEvent", "AttackBehaviourAttack", "targetReachedEvent", "AttackBehaviourAttack",
                "targetDestroyedEvent", "AttackBehaviourFindTarget", "enemyOutEvent", "AttackBehaviourFindTarget", "attackedEvent", "AttackBehaviourFollowTarget",
                "enemyInAttackRangeEvent", "AttackBehaviourAttack", "targetNotReachable", "AttackBehaviourFindTarget");
            Transitions(fsm, "AttackBehaviourAttack", "targetDestroyedEvent", "AttackBehaviourFindTarget", "enemyOutEvent", "AttackBehaviourFindTarget",
                "attackedEvent", "AttackBehaviourFollowTarget");
            // the battle's retreat, passed on by the game FSM's retreat state, takes a troop back to the closest exit from any state
            foreach (string state in new[] { "AttackBehaviourFindTarget", "AttackBehaviourWaitTimeSpreader", "AttackBehaviourFollowTarget", "AttackBehaviourAttack" })
            {
                fsm.AddTransition(state, "OnBattleRetreat", "AttackBehaviourRetreat");
            }
        }

        // A tower: it turns to a direction and watches; an enemy detected puts it in alert, facing the enemy; the enemy in
        // its attack range is fired at until it falls or leaves
        private static void TowerBehaviour(GameObject tower)
        {
            PlayMakerFSM fsm = tower.AddComponent<PlayMakerFSM>();
            fsm.AddState("Idle");
            fsm.AddState("TowerUpdateDirection", Events(new TowerUpdateDirectionAction()));
            fsm.AddState("TowerPatrol", Events(new TowerPatrolAction()));
            fsm.AddState("TowerInAlert", Events(new TowerInAlertAction()));
            fsm.AddState("TowerAttack", Events(new TowerAttackAction()));

            fsm.AddTransition("Idle", "BUILDING DEFENSE BEHAVIOUR", "TowerUpdateDirection");
            Transitions(fsm, "TowerUpdateDirection", "directionUpdatedEvent", "TowerPatrol", "enemyDetectedEvent", "TowerInAlert");
            Transitions(fsm, "TowerPatrol", "enemyDetectedEvent", "TowerInAlert");
            Transitions(fsm, "TowerInAlert", "enemyInAttackRangeEvent", "TowerAttack");
            Transitions(fsm, "TowerAttack", "targetDestroyedEvent", "TowerUpdateDirection", "enemyOutEvent", "TowerPatrol");
        }

        // The action's events, each named after its field
        private static T Events<T>(T action) where T : FsmStateAction
        {
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.FieldType == typeof(FsmEvent))
                {
                    field.SetValue(action, new FsmEvent(field.Name));
                }
            }
            return action;
        }

        // Pairs of event and target state leaving a state
        private static void Transitions(PlayMakerFSM fsm, string state, params string[] eventsAndTargets)
        {
            for (int i = 0; i < eventsAndTargets.Length; i += 2)
            {
                fsm.AddTransition(state, eventsAndTargets[i], eventsAndTargets[i + 1]);
            }
        }
    }
}
