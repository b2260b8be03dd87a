/*
 * Static entry points that open each kind of popup. Most load a prefab from Resources, instantiate
 * it, initialise its behaviour component, and pass it to PopupManager.ShowPopup with a frame name,
 * a button set and a localized title. Several return the instance so callers can keep hold of it.
 * The leaderboard popup is built only after a network command answers. The friends popup keeps its
 * component in a static field so the handlers wired when it opens can be removed when it closes.
 */
using UnityEngine;
using DG.UI;
using DG.Utils;
using Zenrorel.Core;
using DG.Model;
using DG.Core;
using DG.Gameplay;
using DG.VO;
using System.Collections.Generic;
using DG.Commands.Net;
using Zenrorel.Commands;
using Zenrorel.Net;
using DG.DataStructures;
using DG.View.Mediator;
using DG.UI.Panels;
using Zenrorel.IO;

namespace DG.UI
{
    public class PopupHelper
    {
        /// <summary>
        /// Shared by DisplayFriendsPopup and OnCurrentPopupClosed; it holds only the most recently
        /// opened friends panel.
        /// </summary>
        private static FriendsPanelBehaviour friendsPanelBehaviour;

        /// <summary>
        /// Shows plain text in the light frame. A default Color, all channels zero, for textColor
        /// keeps the prefab's text colour; titleColor is passed on as given.
        /// </summary>
        public static void DisplayText(PopupManager.PopupButton popupButtons, string text, string title, string okButtonText = null, Color titleColor = default(Color), Color textColor = default(Color))
        {
            GameObject content = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Popups/PopupTextContent"));

            TextContentBehaviour contentData = content.GetComponent<TextContentBehaviour>();

            contentData.text.text = text;
            // maxChars is set to the text length so the tk2d mesh does not cut the text short.
            contentData.text.maxChars = text.Length;

            if (textColor != default(Color))
            {
                contentData.text.color = textColor;
            }

            // A null label falls back to the localized general button text, because the
            // okButtonText overload of ShowPopup always writes the OK label.
            if (okButtonText == null)
            {
                okButtonText = Language.Get("WF_GENERAL_BUTTON_61");
            }
            PopupManager.Instance.ShowPopup("LightPopup", popupButtons, title, content, okButtonText, titleColor);
        }

        /// <summary>
        /// Init must run before ShowPopup because it attaches the Yes and No handlers and stores
        /// now for the next prompt time. The frame shows no buttons of its own.
        /// </summary>
        public static void DisplayRateGame(int now)
        {
            GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Popups/PopupRateGameContent"));

            RateGameContent content = go.GetComponent<RateGameContent>();
            content.Init(now);

            PopupManager.Instance.ShowPopup("LightPopup", PopupManager.PopupButton.None, Language.Get("WF_OS_RATE_1"), content.gameObject);
        }

        /// <summary>
        /// -1 opens the shop without selecting a category.
        /// </summary>
        public static GameObject DisplayShop()
        {
            return DisplayShop(-1);
        }

        /// <summary>
        /// UserModel decides whether an offer fits this trigger and which one. Only StarterPack
        /// gets content here, and OfferDisplayedCommand runs for whichever offer type the check
        /// returned.
        /// </summary>
        public static void DisplayOfferPopup(OfferTrigger trigger, bool isFirstTime)
        {
            Offer offerType;
            if (DataManager.Instance.Get<UserModel>().CanDisplayOffer(trigger, out offerType))
            {
                switch (offerType)
                {
                    case Offer.StarterPack:
                        StarterPackContentBehaviour starterPackContent = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Popups/StarterPackContent"))).GetComponent<StarterPackContentBehaviour>();
                        starterPackContent.Init(trigger, isFirstTime, offerType);
                        // isFirstTime picks between two title keys; the content gets the same flag
                        // through Init.
                        if (isFirstTime)
                        {
                            PopupManager.Instance.ShowPopup("LightPopup", PopupManager.PopupButton.None, Language.Get("WF_POPUP_TITLE_26"), starterPackContent.gameObject);
                        }
                        else
                        {
                            PopupManager.Instance.ShowPopup("LightPopup", PopupManager.PopupButton.None, Language.Get("WF_POPUP_TITLE_25"), starterPackContent.gameObject);
                        }
                        break;

                    default:
                        break;
                }

                OfferDisplayedCommand command = new OfferDisplayedCommand(offerType);
                command.Execute();
            }
        }

        public static GameObject DisplayWelcomeBack()
        {
            WelcomeBackPanelBehaviour panel = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Popups/WelcomeBackPanel"))).GetComponent<WelcomeBackPanelBehaviour>();
            // The panel's data is filled before it is shown.
            panel.SetData();
            PopupManager.Instance.ShowPopup("LargePopup", PopupManager.PopupButton.Close, Language.Get("WF_PANEL_TITLE_9"), panel.gameObject);
            return panel.gameObject;
        }

        public static GameObject DisplayFreeWorkerPopup(string origin)
        {
            FreeWorkerContentBehaviour content = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Popups/FreeWorkerContent"))).GetComponent<FreeWorkerContentBehaviour>();
            content.Init(origin);
            PopupManager.Instance.ShowPopup("LightPopup", PopupManager.PopupButton.Close, Language.Get("WF_POPUP_TITLE_20"), content.gameObject);
            return content.gameObject;
        }

        public static GameObject DisplayJoinHouse(List<HouseVO> list, HouseBuildingComponent building)
        {
            GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Popups/JoinHousePanel"));
            go.GetComponent<JoinHousePanelBehaviour>().Init(list, building);
            PopupManager.Instance.ShowPopup("LargePopup", PopupManager.PopupButton.Close, Language.Get("WF_PANEL_CONTENT_73"), go);
            return go;
        }

        public static GameObject DisplayShareTroops(int maxTroops)
        {
            GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Popups/ShareTroopsPanel"));
            go.GetComponent<ShareTroopsPanelBehaviour>().Init(maxTroops);
            PopupManager.Instance.ShowPopup("LargePopup", PopupManager.PopupButton.Close, Language.Get("WF_PANEL_TITLE_90"), go);
            return go;
        }

        /// <summary>
        /// ShowCategory runs only after ShowPopup has activated the frame, and only for a
        /// non-negative id.
        /// </summary>
        public static GameObject DisplayShop(int id)
        {
            GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Popups/ShopPopupContent"));
            ShopMediator shopMediator = go.GetComponent<ShopMediator>();
            shopMediator.Init();
            PopupManager.Instance.ShowPopup("LargePopup", PopupManager.PopupButton.Close, Language.Get("WF_GENERAL_BUTTON_8"), go);
            if (id >= 0) shopMediator.ShowCategory(id);
            return go;
        }

        public static GameObject DisplayQuests(List<DG.VO.QuestVO> quests)
        {
            GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Popups/QuestPanel"));
            go.GetComponent<QuestsPanelBehaviour>().Init(quests);
            PopupManager.Instance.ShowPopup("LargePopup", PopupManager.PopupButton.Close, Language.Get("WF_PANEL_TITLE_4"), go);
            return go;
        }

        /// <summary>
        /// The popup opens later, in the success callback. There is no error callback, so a failed
        /// request shows nothing.
        /// </summary>
        public static void DisplayLeaderboard()
        {
            GetUsersLeaderboardCommand command = new GetUsersLeaderboardCommand(OnGetUsersLeaderboardSuccess, null);
            command.Execute();
        }

        /// <summary>
        /// Only instantiates and initialises the claim panel. It does not call ShowPopup, so the
        /// caller decides how it appears.
        /// </summary>
        public static GameObject DisplayCompletedQuestPopup(DG.VO.QuestVO quest)
        {
            GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Popups/ClaimQuestPanel"));
            go.GetComponent<ClaimQuestPanelBehaviour>().Init(quest);
            return go;
        }

        /// <summary>
        /// Shows the large frame with no buttons and subscribes before calling Init, so an
        /// IsInitialized raised during Init is still caught and enables Close.
        /// </summary>
        public static GameObject DisplayFriendsPopup()
        {
            GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Popups/FriendsPanel"));
            friendsPanelBehaviour = go.GetComponent<FriendsPanelBehaviour>();
            friendsPanelBehaviour.IsInitialized += OnContentInitialized;
            // Closed is raised only by PopupManager.CloseButtonClicked, so these handlers stay
            // attached until a close goes through that path.
            PopupManager.Instance.Closed += OnCurrentPopupClosed;

            PopupManager.Instance.ShowPopup("LargePopup", PopupManager.PopupButton.None, Language.Get("WF_PANEL_TITLE_2"), go);
            friendsPanelBehaviour.Init();
            return go;
        }

        /// <summary>
        /// Removes both handlers attached at open. The cast relies on PopupManager passing itself
        /// as the sender of Closed.
        /// </summary>
        private static void OnCurrentPopupClosed(object sender, System.EventArgs e)
        {
            friendsPanelBehaviour.IsInitialized -= OnContentInitialized;
            (sender as PopupManager).Closed -= OnCurrentPopupClosed;
        }

        private static void OnContentInitialized(object sender, System.EventArgs e)
        {
            // Acts on whichever popup is current when the event fires.
            PopupManager.Instance.EnableButtons(PopupManager.PopupButton.Close, true);
        }

        private static void OnGetUsersLeaderboardSuccess(CommandResponse response)
        {
            // The response is deserialised before a prefab is chosen; the cycle and non-cycle
            // prefabs both carry LeaderboardPanelBehaviour.
            GameSparksUsersLeaderboard leaderboard = StringSerializationAPI.Deserialize<GameSparksUsersLeaderboard>(response.OriginalData);
            GameObject go;

            if (DataManager.Instance.Get<ServerModel>().IsCycle)
            {
                go = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Popups/LeaderboardCyclePanel"));
            }
            else
            {
                go = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Popups/LeaderboardPanel"));
            }

            go.GetComponent<LeaderboardPanelBehaviour>().Init(leaderboard);
            PopupManager.Instance.ShowPopup("LargePopup", PopupManager.PopupButton.Close, Language.Get("WF_PANEL_TITLE_8"), go);
        }

        public static void DisplayPromo()
        {
            // PromoContentBehaviour wires its OK button in its own Awake, so no Init call is
            // needed.
            PromoContentBehaviour promo = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Popups/PromoInput"))).GetComponent<PromoContentBehaviour>();
            PopupManager.Instance.ShowPopup("LightPopup", PopupManager.PopupButton.Close, Language.Get("WF_POPUP_TITLE_30"), promo.gameObject);
        }

        public static GameObject DisplayWorldEndPopup()
        {
            WorldEndPanelBehaviour panel = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Popups/WorldEndPanel"))).GetComponent<WorldEndPanelBehaviour>();
            PopupManager.Instance.ShowPopup("LargePopup", PopupManager.PopupButton.Close, Language.Get("WFC_PANEL_TITLE_1"), panel.gameObject);
            return panel.gameObject;
        }

        public static GameObject DisplayCycleCompletePopup(CycleCompleteReponse cycleCompleteResponse)
        {
            CycleCompletePanelBehaviour panel = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Popups/CycleCompletePanel"))).GetComponent<CycleCompletePanelBehaviour>();

            // Init runs before the popup is shown, and the frame shows no buttons.
            panel.Init(cycleCompleteResponse);

            PopupManager.Instance.ShowPopup("LargePopup", PopupManager.PopupButton.None, Language.Get("WFC_PANEL_TITLE_2"), panel.gameObject);
            return panel.gameObject;
        }

        public static GameObject DisplayLastCyclePopup()
        {
            LastCyclePanelBehaviour panel = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Popups/LastCyclePanel"))).GetComponent<LastCyclePanelBehaviour>();

            PopupManager.Instance.ShowPopup("LargePopup", PopupManager.PopupButton.Close, Language.Get("WFC_PANEL_TITLE_3"), panel.gameObject);
            return panel.gameObject;
        }

        public static GameObject DisplayKongregateRegistrationPanel()
        {
            KongregateRegisterPanelBehaviour panel = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Popups/KongregateRegisterPanel"))).GetComponent<KongregateRegisterPanelBehaviour>();

            // Shown without frame buttons.
            PopupManager.Instance.ShowPopup("LargePopup", PopupManager.PopupButton.None, Language.Get("WFC_GENERAL_UI_8"), panel.gameObject);
            return panel.gameObject;
        }

        public static GameObject DisplayPreventCycleConnectionPopup()
        {
            GameObject content = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Popups/PopupPreventCycleConnectionContent"));

            // The frame's buttons start hidden and the OK label is replaced;
            // PreventCycleConnectionContentBehaviour enables OK itself when its countdown reaches
            // zero.
            PopupManager.Instance.ShowPopup("LightPopup", PopupManager.PopupButton.None, Language.Get("WFC_POPUP_TITLE_3"), content, Language.Get("WFC_GENERAL_BUTTON_1"));

            return content;
        }


        /// <summary>
        /// The missing amounts are computed from cost before the popup opens. The component is
        /// returned rather than the GameObject.
        /// </summary>
        public static GemsPopupContentBehaviour DisplayBuyResourcesPopup(int[] cost, string origin)
        {
            GemsPopupContentBehaviour content = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Popups/FinishNowContent"))).GetComponent<GemsPopupContentBehaviour>();
            content.ComputeMissingResources(cost, origin);
            PopupManager.Instance.ShowPopup("LightPopup", PopupManager.PopupButton.Close, Language.Get("WF_POPUP_TITLE_6"), content.gameObject);
            return content;
        }
    }
}
