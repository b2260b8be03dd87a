/*
 * Runs the state for viewing another player's base. On entry it caches the data models, fills the
 * visit HUD from BattleModel and hooks the home, attack and like buttons. Attack checks the gems
 * cost, the attacker's units and the player's immunity, possibly through a buy-resources or
 * confirmation popup, before LoadBattle turns BattleModel into a PvP battle and asks GameManager
 * to load it. Home fades bg to black and then sends OnVisitModeEnd. OnExit removes the button and
 * popup hooks.
 */
using DG;
using DG.Commands.Net;
using DG.Core;
using DG.Model;
using DG.Stats;
using DG.UI;
using DG.VO;
using Holoville.HOTween;
using HutongGames.PlayMaker;
using Zenrorel.Core;
using UnityEngine;
using System;
using DG.Gameplay;
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("DungeonPark/GameState")]
    [Tooltip("Init the visit game state.")]
    public class VisitGameState : FsmStateAction
    {
        public tk2dSprite bg;

        public tk2dUIItem attackButton;
        public tk2dTextMesh attackButtonPriceLabel;
        public tk2dUIItem homeButton;
        public tk2dTextMesh homeButtonText;
        public tk2dSprite mapHouseIcon;
        public tk2dTextMesh mapNameLabel;
        public tk2dTextMesh mapHouseNameLabel;
        public tk2dTextMesh defenderTrophiesLabel;
        public tk2dUIItem likeButton;
        public tk2dTextMesh likes;
        public tk2dSprite likeButtonSprite;
        public GameObject[] ObjectsToHide;

        private UserModel userModel;
        private BattleModel battleModel;
        private MapModel mapModel;
        private PrefabModel prefabModel;
        private ConfigModel configModel;
        private UnitModel unitModel;
        /// <summary>
        /// This is set only while a buy-resources popup opened from this state is pending;
        /// BuyResourcesPopupClicked and OnExit use it to remove the hook.
        /// </summary>
        private GemsPopupContentBehaviour buyResourcesContent;

        public override void OnEnter()
        {
            battleModel = Singleton<DataManager>.Instance.Get<BattleModel>();
            mapModel = Singleton<DataManager>.Instance.Get<MapModel>();
            prefabModel = Singleton<DataManager>.Instance.Get<PrefabModel>();
            configModel = Singleton<DataManager>.Instance.Get<ConfigModel>();
            unitModel = Singleton<DataManager>.Instance.Get<UnitModel>();
            userModel = Singleton<DataManager>.Instance.Get<UserModel>();

            homeButton.OnClick += OnHomeButtonClick;

            // A negative PvPGemsCost leaves the attack button unhooked and not activated here.
            // Zero or more shows the button with the cost as its label.
            if (configModel.GameConfig.PvPGemsCost >= 0)
            {
                attackButton.OnClick += OnAttackClicked;
                attackButtonPriceLabel.text = configModel.GameConfig.PvPGemsCost.ToString();
                attackButton.gameObject.SetActive(true);
            }
            foreach (GameObject objectToHide in ObjectsToHide)
            {
                objectToHide.SetActive(false);
            }
            DungeonGame.HUDCamera.transform.position = Singleton<DataManager>.Instance.Get<ConfigModel>().AppConfig.hudCameraPosition;
            // A house id above zero sets the house name, a sprite named from the house id and, if
            // a Flags object exists, its flags. Otherwise the default house name is used.
            if (battleModel.TargetUserHouseId > 0)
            {
                HouseVO house = Singleton<DataManager>.Instance.Get<GameModel>().Get<HouseVO>(battleModel.TargetUserHouseId);
                mapHouseNameLabel.text = house.LocalizedName();
                mapHouseIcon.SetSprite("house_" + house.id);
                GameObject flagsGameobject = GameObject.Find("Flags");
                if (flagsGameobject != null)
                {
                    flagsGameobject.GetComponent<DG.View.Mediator.FlagsMediator>().SetHouse(house.id);
                }
            }
            else
            {
                mapHouseNameLabel.text = Language.Get("WF_HOUSE_NAME_0");
            }
            mapNameLabel.text = battleModel.TargetUserName;
            // maxChars is raised to the text's length so the label can hold the whole name.
            mapHouseNameLabel.maxChars = mapHouseNameLabel.text.Length;
            defenderTrophiesLabel.text = battleModel.BattleResult.DefenderTrophies.ToString();
            likes.text = battleModel.TargetUserLikes.ToString();

            // An already liked user gets the disabled button look and no click hook.
            if (battleModel.TargetUserIsLiked)
            {
                DisableFriendButton();
            }
            else
            {
                likeButton.OnClick += OnLikeClicked;
            }
        }

        private void OnAttackClicked()
        {
            // The cost goes in the first of four resource slots, with the rest zero.
            // HasEnoughResources must return 1 for the attack to go ahead.
            int[] priceForFight = new int[]{ configModel.GameConfig.PvPGemsCost, 0, 0, 0};
            Debug.Log(userModel.GetResource(Resource.Gold));
            if (userModel.HasEnoughResources(priceForFight) == 1)
            {
                bool hasUnit = Singleton<DataManager>.Instance.Get<BattleModel>().AttackerHasUnits;
                if (hasUnit)
                {
                    if (userModel.HasImmunity)
                    {
                        // Both popup handlers are added together, and each one removes both, so
                        // whichever button is clicked, neither handler stays attached to
                        // PopupManager.
                        Singleton<PopupManager>.Instance.OkClicked += ImmunityPopupOkClicked;
                        Singleton<PopupManager>.Instance.CancelClicked += ImmunityPopupCancelClicked;
                        PopupHelper.DisplayText(PopupManager.PopupButton.Ok | PopupManager.PopupButton.Cancel, Language.Get("WF_POPUP_CONTENT_31"), Language.Get("WF_POPUP_TITLE_31"));
                    }
                    else
                    {
                        LoadBattle(false);
                    }
                }
                else
                {
                    Singleton<DataManager>.Instance.Get<GameModel>().DisplayMessage(Language.Get("WF_ALERT_NEGATIVE_13"), SystemMessageType.Negative);
                }
            }
            else
            {
                // Without enough resources, the buy popup is shown; its click leads to
                // LoadBattle(true) without checking units or immunity.
                buyResourcesContent = PopupHelper.DisplayBuyResourcesPopup(priceForFight, "AttackFromVisit");
                buyResourcesContent.OnClick += BuyResourcesPopupClicked;
            }
        }

        void BuyResourcesPopupClicked()
        {
            // Removes the hook and drops the reference before loading, so OnExit does not unhook a
            // popup that is already handled.
            buyResourcesContent.OnClick -= BuyResourcesPopupClicked;
            buyResourcesContent = null;
            LoadBattle(true);
        }

        private void ImmunityPopupOkClicked(object sender, EventArgs e)
        {
            Singleton<PopupManager>.Instance.OkClicked -= ImmunityPopupOkClicked;
            Singleton<PopupManager>.Instance.CancelClicked -= ImmunityPopupCancelClicked;
            LoadBattle(false);
        }

        private void ImmunityPopupCancelClicked(object sender, EventArgs e)
        {
            Singleton<PopupManager>.Instance.OkClicked -= ImmunityPopupOkClicked;
            Singleton<PopupManager>.Instance.CancelClicked -= ImmunityPopupCancelClicked;
        }

        private void LoadBattle(bool useGems)
        {
            AnalyticsManager.i.LogGemsSpent("AttackFromVisit", configModel.GameConfig.PvPGemsCost);
            // TargetUserId is read before ResetModel and written back as MapId, so the battle
            // targets the visited player whatever the reset clears.
            string id = Singleton<DataManager>.Instance.Get<BattleModel>().TargetUserId;
            Singleton<DataManager>.Instance.Get<BattleModel>().ResetModel();
            Singleton<DataManager>.Instance.Get<BattleModel>().Type = BattleModel.BattleType.PVP;
            Singleton<DataManager>.Instance.Get<BattleModel>().MapId = id;
            // byPass is 1 only when the battle comes from the buy-resources popup.
            Singleton<DataManager>.Instance.Get<BattleModel>().byPass = (useGems ? 1 : 0);
            GameManager.Instance.LoadBattle();
        }

        private void DisableFriendButton()
        {
            likeButton.enabled = false;
            // After a like, the button stays hooked but disabled, with its sprite tinted to show
            // the liked state.
            likeButtonSprite.color = new Color(0f, 0.87f, 0.58f, 0.49f);
        }

        private void OnLikeClicked()
        {
            AnalyticsManager.i.LogLike("Visit", battleModel.TargetUserLikes);
            LikeAUserCommand cmd = new LikeAUserCommand(battleModel.TargetUserId);
            cmd.Execute();

            // The count and the liked flag are updated locally after the command runs, so the
            // label and a later OnEnter both show the like.
            battleModel.TargetUserLikes++;
            battleModel.TargetUserIsLiked = true;
            likes.text = battleModel.TargetUserLikes.ToString();
            DisableFriendButton();
        }



        private void FadeOut()
        {
            // bg is moved, made transparent and enabled before it fades to opaque black over one
            // second; OnBgFadeComplete then ends the visit.
            bg.transform.position = new Vector3(-10000, 0, -200);
            bg.color = new Color(0, 0, 0, 0);
            bg.gameObject.SetActive(true);
            TweenParms bgTP =
                new TweenParms()
                .Prop("color", new Color(0f, 0f, 0f, 1f))
                .OnComplete(OnBgFadeComplete);
            HOTween.To(bg, 1f, bgTP);
        }

        private void OnBgFadeComplete(TweenEvent p_callbackData)
        {
            DungeonGame.FSM.SendEvent("OnVisitModeEnd");
        }

        private void OnHomeButtonClick()
        {
            FadeOut();
        }

        public override void OnExit()
        {
            // Handlers that were never added are removed without effect, since unsubscribing an
            // absent delegate leaves the event unchanged. This covers the attack hook when the
            // cost is negative and the like hook for an already liked user.
            homeButton.OnClick -= OnHomeButtonClick;
            attackButton.OnClick -= OnAttackClicked;
            likeButton.OnClick -= OnLikeClicked;

            // can be null if we haven't open the popup yet and we quit
            if (buyResourcesContent != null)
            {
                buyResourcesContent.OnClick -= BuyResourcesPopupClicked;
            }
        }
    }
}
