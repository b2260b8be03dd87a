/*
 * Sets up and runs the home-base gameplay state. Entering resets the battle type, hooks map clicks
 * and, on the first entry only, plays the welcome flow, the music, the tutorial start and a
 * background fade. Map clicks are resolved to a block, pass through the tutorial gate while
 * tutorial steps remain, and are routed by ProcessClick to a building event or to one of the
 * Show*Menu methods. Those methods share selectedBlock and selectedMainBuilding, so at most one
 * object is selected at a time. HideBuildingMenu clears that selection, and it also runs on exit.
 */
using DG;
using DG.Core;
using DG.Gameplay;
using DG.Input;
using DG.Model;
using DG.Stats;
using DG.UI;
using DG.VO;
using HutongGames.PlayMaker;
using Holoville.HOTween;
using Zenrorel.Core;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("DungeonPark/GameState")]
    [Tooltip("Init the gameplay game state.")]
    public class GamePlayState : FsmStateAction
    {
        public tk2dSprite bg;

        UserModel userModel;
        Block selectedBlock;
        BuildingMainComponent selectedMainBuilding;
        /// <summary>
        /// This is static, so it outlives the action instance. OnEnter passes it to ProcessClick to
        /// restore a selection, and a null value just clears the selection.
        /// </summary>
        public static Block onEnterSelectedBlock;
        /// <summary>
        /// This is set per action instance, so the welcome, tutorial and fade branch runs only on
        /// this instance's first entry.
        /// </summary>
        private bool isFirstTimeInState = true;

        public override void OnEnter()
        {
            userModel = Singleton<DataManager>.Instance.Get<UserModel>();
            Singleton<DataManager>.Instance.Get<BattleModel>().Type = BattleModel.BattleType.None;

            DungeonGame.Instance.mapGestures.Clicked += OnClick;
            GameManager.Instance.checkforIdle = true;

            DungeonGame.Instance.mapGestures.HandleEvents = true;
            var tutorialSteps = Singleton<DataManager>.Instance.Get<UserModel>().TutorialSteps;
            // With no tutorial steps left, the map is unlocked here; with steps left, it is locked
            // further down in the first-entry branch.
            if (tutorialSteps.Count <= 0)
            {
                DungeonGame.Instance.mapGestures.Unlock();
            }

            if (isFirstTimeInState)
            {
                if (userModel.MustShowWelcomeBack)
                {
                    PopupHelper.DisplayWelcomeBack();
                    userModel.MustShowWelcomeBack = false;
                }

                NotificationManager.Instance.ClearNotifications();

                AnalyticsManager.i.LogEnterGame();
                DungeonGame.Instance.mapGestures.FlyTo(new Vector3(0, 0, 0), 0f);
                isFirstTimeInState = false;


                SoundManager.i.PlayMusic(SoundManager.i.music_manage);
                SoundManager.i.PlaySound(SoundManager.i.ambient_loop, true);

                // Logic to launch first tutorial step
                if (tutorialSteps.Count > 0)
                {
                    Singleton<DataManager>.Instance.Get<UserModel>().ProcessTutorial();
                    // Map lock
                    DungeonGame.Instance.mapGestures.Lock();
                }

                DungeonGame.GameCamera.gameObject.SetActive(true);
                DungeonGame.HUDCamera.gameObject.SetActive(true);

                // Fades bg from its current colour to fully transparent over 0.7 seconds;
                // OnBgFadeComplete then hides it and may show the after-battle popups.
                TweenParms bgTP =
                    new TweenParms()
                    .Prop("color", new Color(0f, 0f, 0f, 0f))
                    .OnComplete(OnBgFadeComplete);
                HOTween.To(bg, 0.7f, bgTP);

            }
            else
            {
                // Later entries skip the fade and hide bg at once, so OnBgFadeComplete runs only
                // after the first entry.
                bg.gameObject.SetActive(false);
            }
            DungeonGame.HUDCamera.transform.position = Singleton<DataManager>.Instance.Get<ConfigModel>().AppConfig.hudCameraPosition;
            // A null block falls through to HideBuildingMenu, which does nothing when nothing is
            // selected.
            ProcessClick(onEnterSelectedBlock);

            // Shows at most one popup, for the first completed but unclaimed quest, and clears
            // AfterBattleWonTrigger. On the first entry this loop runs before the 0.7 second fade
            // ends, so OnBgFadeComplete then skips the rate and offer popups.
            foreach (var quest in Singleton<DataManager>.Instance.Get<UserModel>().Quests)
            {
                if (!quest.Claimed && quest.Completed)
                {
                    Singleton<DataManager>.Instance.Get<UserModel>().AfterBattleWonTrigger = false;
                    PopupHelper.DisplayCompletedQuestPopup(quest);
                    break;
                }
            }
            Finish();
        }

        private void OnBgFadeComplete(TweenEvent p_callbackData)
        {
            bg.gameObject.SetActive(false);

            // Only if coming from a battle
            if (Singleton<DataManager>.Instance.Get<UserModel>().AfterBattleWonTrigger)
            {
                // The offer popup appears only when ShowRateMe returns false. In both cases the
                // trigger is cleared, so neither popup repeats.
                if (!GameManager.Instance.ShowRateMe())
                {
                    PopupHelper.DisplayOfferPopup(OfferTrigger.AfterBattleWon, true);
                }
                Singleton<DataManager>.Instance.Get<UserModel>().AfterBattleWonTrigger = false;
            }
        }

        /// <summary>
        /// Dispatches the click and finds out what to do with what was clicked.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Block clicked.</param>
        public void OnClick(System.Object sender, MapEventArgs e)
        {
            // The tapped block is refined from the touch's world position and the configured
            // selection margin around e.Block's X and Y, so the result can differ from e.Block.
            int x, y;
            // find correct block in range
            Block correct = Singleton<DataManager>.Instance.Get<MapModel>().GetMainBlockAtRange(Camera.main.ScreenToWorldPoint(e.ScreenPosition),
                                                                                                e.Block.X, e.Block.Y,
                                                                                                Singleton<DataManager>.Instance.Get<ConfigModel>().AppConfig.MapSelectionMargin,
                                                                                                out x, out y);
            // Outside the tutorial every tap is processed; during it, ActionManager decides which
            // taps get through.
            if (Singleton<DataManager>.Instance.Get<UserModel>().TutorialSteps.Count <= 0)
            {
                ProcessClick(correct);
            }
            else
            {
                DispatchInputToActionManager(correct);
            }
        }

        private void DispatchInputToActionManager(Block b)
        {
            if (ActionManager.i.ReceiveTapInput(b))
            {
                ProcessClick(b);
            }
        }

        void ProcessClick(Block block)
        {
            // Placed buildings on activated blocks are handled first. This branch has no
            // selectedBlock check, so tapping the same building again reselects it instead of
            // clearing it.
            if (block != null && block.State == Block.BlockState.Activated /*full*/&& block.Building != null)
            {
                // Stores the parent node coordinates in EditState's static fields for every
                // building branch below.
                EditState.selectedBlockX = block.ParentNode.Coords.X;
                EditState.selectedBlockY = block.ParentNode.Coords.Y;

                // Pending resources take priority: the tap collects them and sends OnEditModeExit
                // instead of selecting the building.
                if(block.Building.GetComponent<StorageComponent>() != null && block.Building.GetComponent<StorageComponent>().hasResourcesPending)
                {
                    block.Building.GetComponent<StorageComponent>().CollectPendingResources();
                    DungeonGame.FSM.SendEvent("OnEditModeExit");
                }
                // if the clicked building is the stronghold we should
                // initiate the storages stage prior to the building
                // manipulation
                else if (block.Building.BuildingData.Category == BuildingVO.ECategory.Core)
                {
                    SoundManager.i.PlaySound(SoundManager.i.sfx_select_stronghold);
                    ShowUnmovableBuildingMenu(block);
                }
                else if (block.Building.StatsComponent.level == 0 && block.Building.BuildingData.Category == BuildingVO.ECategory.Houses)
                {
                    SoundManager.i.PlaySound(SoundManager.i.sfx_select_house);
                    ShowUnmovableBuildingMenu(block);
                }
                else
                    DungeonGame.FSM.SendEvent("OnBuildingClicked");
            }
            else if (block != null && block.State == Block.BlockState.Activated && block.Pit != null && selectedBlock != block)
            {
                ShowPitMenu(block);
            }
            else if (block != null && block.Rubble != null && selectedBlock != block)
            {
                ShowRumbleMenu(block);
            }
            else if (block != null && block.BarbarianCamp != null && selectedBlock != block)
            {
                ShowBarbarianMenu(block);
            }
            else if (block != null && block.VideoBuilding != null && selectedBlock != block)
            {
                ShowVideoBuildingMenu(block);
            }
            else
            {
                HideBuildingMenu();
            }
        }

        /// <summary>
        /// Each Show*Menu method first hides any earlier selection, then selects the
        /// BuildingMainComponent on the block's object, keeping selectedBlock and
        /// selectedMainBuilding paired.
        /// </summary>
        void ShowUnmovableBuildingMenu(Block block)
        {
            if (selectedBlock != null)
            {
                HideBuildingMenu();
            }
            selectedBlock = block;
            selectedMainBuilding = selectedBlock.Building.gameObject.GetComponent<BuildingMainComponent>();
            selectedMainBuilding.Select();
        }

        void ShowRumbleMenu(Block block)
        {
            if (selectedBlock != null)
            {
                HideBuildingMenu();
            }
            selectedBlock = block;
            selectedMainBuilding = selectedBlock.Rubble.gameObject.GetComponent<BuildingMainComponent>();
            selectedMainBuilding.Select();
        }

        void ShowBarbarianMenu(Block block)
        {
            if (selectedBlock != null)
            {
                HideBuildingMenu();
            }
            selectedBlock = block;
            selectedMainBuilding = selectedBlock.BarbarianCamp.gameObject.GetComponent<BuildingMainComponent>();
            selectedMainBuilding.Select();
        }

        void ShowVideoBuildingMenu(Block block)
        {
            if (selectedBlock != null)
            {
                HideBuildingMenu();
            }
            selectedBlock = block;
            selectedMainBuilding = selectedBlock.VideoBuilding.gameObject.GetComponent<BuildingMainComponent>();
            selectedMainBuilding.Select();
        }


        void ShowPitMenu(Block block)
        {
            if (selectedBlock != null)
            {
                HideBuildingMenu();
            }
            selectedBlock = block;
            selectedMainBuilding = selectedBlock.Pit.gameObject.GetComponent<BuildingMainComponent>();
            selectedMainBuilding.Select();
        }

        void HideBuildingMenu()
        {
            // selectedBlock acts as the flag. Every Show*Menu method sets selectedMainBuilding
            // alongside it, so selectedMainBuilding is set whenever this branch runs; it is left
            // as is, only ignored afterwards.
            if (selectedBlock != null)
            {
                selectedMainBuilding.UnSelect();
                selectedBlock = null;
            }
        }

        public override void OnExit()
        {
            // Clears the selection and removes the click hook, so taps no longer reach this
            // instance once the state ends.
            HideBuildingMenu();
            DungeonGame.Instance.mapGestures.Clicked -= OnClick;
        }
    }
}
