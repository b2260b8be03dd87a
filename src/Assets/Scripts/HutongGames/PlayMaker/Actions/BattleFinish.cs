/*
 * Ends a battle when a PlayMaker state is entered, choosing the closing flow from the battle
 * model's type. PVP and PVE battles play a victory or defeat stinger and show a result screen.
 * Auto-attack battles show a result screen inside a popup. Replays close at once. Every path
 * reaches CloseBattle, either directly or through the screen's done or click event; it resets the
 * model and fades a sprite to black, and the finished fade sends "OnBattleModeEnd" to the game
 * FSM.
 */
using DG.Core;
using DG.Model;
using DG.UI;
using DG.UI.ResultScreen;
using DG.Gameplay;
using Holoville.HOTween;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [Tooltip("Init the battle game state.")]
    [ActionCategory("DungeonPark/GameState")]
    public class BattleFinishGameState : FsmStateAction
    {
        private BattleModel battleModel;
        public tk2dSprite bg;
        public override void OnEnter()
        {
            battleModel = DataManager.Instance.Get<BattleModel>();
            switch(battleModel.Type)
            {
            case BattleModel.BattleType.PVP:
            case BattleModel.BattleType.PVE:
                // Only this path sets the time scale; the auto-attack and replay paths leave it as
                // it is.
                Time.timeScale = 1f;

                ResultScreenBehaviour resultScreen = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/ResultScreen"))).GetComponent<ResultScreenBehaviour>();
                // Closing waits until the result screen raises OnDone.
                resultScreen.OnDone += CloseBattle;
                SoundManager.i.StopMusic();
                if(battleModel.BattleResult.IsVictory)
                {
                    SoundManager.i.PlaySound(SoundManager.i.stinger_victory);
                }
                else
                {
                    SoundManager.i.PlaySound(SoundManager.i.stinger_defeat);
                }
                resultScreen.BattleResult(battleModel.BattleResult.IsVictory, battleModel.BattleResult);
                break;
            case BattleModel.BattleType.AutoAttack:
                GameObject barbarianResultScreen = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Popups/BarbarianResultScreen"));
                // Init gets the inverted victory flag, so its first argument is true on defeat.
                barbarianResultScreen.GetComponent<BarbarianResultScreenBehaviour>().Init(!battleModel.BattleResult.IsVictory, battleModel.ChallengeReward);
                barbarianResultScreen.GetComponent<BarbarianResultScreenBehaviour>().OnClick += CloseBattle;
                string description = battleModel.BattleResult.IsVictory? Language.Get("WF_POPUP_TITLE_24"): Language.Get("WF_POPUP_TITLE_23");
                PopupManager.Instance.ShowPopup("LightPopup",PopupManager.PopupButton.None, description, barbarianResultScreen, new Color());
                break;
            case BattleModel.BattleType.Replay:
                CloseBattle();
                break;
            }
            // Set on every branch, including replay, where the fade has already started.
            GameManager.Instance.checkforIdle = true;
        }
        
        private void FadeOut()
        {
            // Starts at alpha 0, so the sprite shows only as the one-second tween raises alpha to
            // 1.
            this.bg.transform.position = new Vector3(-10000, 0, -200f);
            this.bg.color = new Color(0,0,0,0);
            this.bg.gameObject.SetActive(true);

            TweenParms parms = new TweenParms();
            parms.Prop("color", new Color(0, 0, 0, 1));
            parms.OnComplete(OnBgFadeComplete);
            HOTween.To(this.bg, 1f, parms);
        }
        
        private void OnBgFadeComplete(TweenEvent p_callbackData)
        {
            DungeonGame.FSM.SendEvent("OnBattleModeEnd");
        }

        private void CloseBattle()
        {
            // The model is reset before the fade, so later reads see the reset state.
            battleModel.ResetModel();
            FadeOut();
        }

        public override void OnExit()
        {
            UserModel userModel = DataManager.Instance.Get<UserModel>();
            if(!userModel.IsPayingUser)
            {
                AdsManager.Instance.ShowInterstitial();
            }
            // Runs on every exit, whatever the battle type.
            DungeonGame.Instance.EndPause();
        }
    }
}
