/*
 * Shows a tabbed leaderboard popup for players, likes, houses and, when its button is assigned,
 * cycles. Init receives the players board and must run first, because it creates the pinned row
 * for the current entry and finds the scroll area that every tab uses. The other boards are
 * fetched by a server command the first time their tab opens, deserialized from the response and
 * cached, so later visits redraw from memory. Each redraw destroys the scrolling rows, fills the
 * pinned row, adds one row per entry and moves the panel back onto the popup layer.
 */
using DG.Commands.Net;
using DG.Core;
using DG.DataStructures;
using DG.Model;
using DG.UI.Panels.Components;
using DG.Utils;
using Zenrorel.Commands;
using Zenrorel.Core;
using Zenrorel.Net;
using System;
using UnityEngine;
using Zenrorel.IO;

namespace DG.UI.Panels
{
    public class LeaderboardPanelBehaviour : DGBehaviour
    {
        /// <summary>
        /// Row layout: every scrolling row sits at x -440, z -25, starting at y 108 and stepping
        /// down 80 per row.
        /// </summary>
        private const int panelItemXOffset = -440;
        private const int panelItemYOffset = 108;
        private const int panelItemYSpacing = 80;
        private const int panelItemZOffset = -25;

        public LeaderboardPanelItemBehaviour item;
        public UnityEngine.Transform content;

        public tk2dUIItem topPlayersButton;
        public tk2dUIItem topLikesButton;
        public tk2dUIItem topAlliancesButton;

        /// <summary>
        /// Optional tab; every use checks it for null.
        /// </summary>
        public tk2dUIItem topCyclesButton;

        /// <summary>
        /// Cached boards, where null means not yet loaded. The users board comes only from Init.
        /// </summary>
        private GameSparksUsersLeaderboard usersLeaderboard;
        private GameSparksLikesLeaderboard likesLeaderboard;
        private CyclesLeaderboard cyclesLeaderboard;
        private HousesLeaderboard housesLeaderboard;

        /// <summary>
        /// Pinned row for the current user, house or top cycle; it is parented to content's parent,
        /// so CleanContent never destroys it.
        /// </summary>
        private GameObject playerLeaderBoardItem;

        private tk2dUIScrollableArea scrollableArea;

        /// <summary>
        /// Handlers are attached on enable and detached on disable so each click fires them once.
        /// </summary>
        void OnEnable()
        {
            this.topPlayersButton.OnClick += OnShowTopPlayers;
            this.topLikesButton.OnClick += OnShowLikesLeaderBoard;
            this.topAlliancesButton.OnClick += OnShowHouseLeaderBoard;
            if (topCyclesButton != null)
                this.topCyclesButton.OnClick += OnShowCyclesLeaderboard;
        }
        void OnDisable()
        {
            this.topPlayersButton.OnClick -= OnShowTopPlayers;
            this.topLikesButton.OnClick -= OnShowLikesLeaderBoard;
            this.topAlliancesButton.OnClick -= OnShowHouseLeaderBoard;
            if (topCyclesButton != null)
                this.topCyclesButton.OnClick -= OnShowCyclesLeaderboard;
        }

        /// <summary>
        /// Pushes every tab back to z -30 with a grey tint of 201/255 per channel, then brings the
        /// chosen one to z -55 in white so it stands apart. Each tab needs a child named
        /// ButtonGraphic that carries a tk2dSlicedSprite.
        /// </summary>
        void ActivateTab(tk2dUIItem button)
        {
            Color c = new Color(201.0f / 255.0f, 201.0f / 255.0f, 201.0f / 255.0f);

            this.topPlayersButton.gameObject.transform.localPosition = new Vector3(this.topPlayersButton.gameObject.transform.localPosition.x, this.topPlayersButton.gameObject.transform.localPosition.y, -30.0f);
            this.topPlayersButton.gameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSlicedSprite>().color = c;

            this.topLikesButton.gameObject.transform.localPosition = new Vector3(this.topLikesButton.gameObject.transform.localPosition.x, this.topLikesButton.gameObject.transform.localPosition.y, -30.0f);
            this.topLikesButton.gameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSlicedSprite>().color = c;

            this.topAlliancesButton.gameObject.transform.localPosition = new Vector3(this.topAlliancesButton.gameObject.transform.localPosition.x, this.topAlliancesButton.gameObject.transform.localPosition.y, -30.0f);
            this.topAlliancesButton.gameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSlicedSprite>().color = c;

            if (topCyclesButton != null)
            {
                this.topCyclesButton.gameObject.transform.localPosition = new Vector3(this.topCyclesButton.gameObject.transform.localPosition.x, this.topCyclesButton.gameObject.transform.localPosition.y, -30.0f);
                this.topCyclesButton.gameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSlicedSprite>().color = c;
            }


            button.gameObject.transform.localPosition = new Vector3(button.gameObject.transform.localPosition.x, button.gameObject.transform.localPosition.y, -55.0f);
            button.gameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSlicedSprite>().color = Color.white;
        }

        void OnShowCyclesLeaderboard()
        {
            ActivateTab(topCyclesButton);

            // The first visit sends the request and draws from its success callback; later visits
            // reuse the cached board.
            if (this.cyclesLeaderboard == null)
            {
                GetCyclesLeaderboardCommand command = new GetCyclesLeaderboardCommand(OnGetCyclesLeaderboardSuccess, null);

                command.Execute();
            }
            else
            {
                ShowCyclesLeaderboard();
            }
        }

        void OnGetCyclesLeaderboardSuccess(CommandResponse response)
        {
            // The raw response data is deserialized into the cache before drawing.
            this.cyclesLeaderboard = StringSerializationAPI.Deserialize<DG.DataStructures.CyclesLeaderboard>(response.OriginalData);
            ShowCyclesLeaderboard();
        }

        void ShowCyclesLeaderboard()
        {
            this.CleanContent();
            // The first cycle goes in the pinned row and the rest scroll, so Cycles needs at least
            // one entry; positions use i - 1 so the second cycle starts at the top, and Cycles[3]
            // lands at y 108 - 2 * 80 = -52.
            this.playerLeaderBoardItem.GetComponent<LeaderboardPanelItemBehaviour>().Init(this.cyclesLeaderboard.Cycles[0], false);
            int cyclesLength = this.cyclesLeaderboard.Cycles.Length;

            // CleanContent set the length to 200; here it restarts at 0 and grows by 86 per row
            // added.
            scrollableArea.ContentLength = 0;

            for (int i = 1; i < cyclesLength; i++)
            {
                GameObject cycleItem = GameObject.Instantiate(item.gameObject);
                cycleItem.transform.parent = content.transform;
                cycleItem.transform.localPosition = new Vector3(panelItemXOffset, panelItemYOffset - (i - 1) * panelItemYSpacing, panelItemZOffset);
                // i % 2 == 0 gives neighbouring rows opposite values of the second Init argument.
                cycleItem.GetComponent<LeaderboardPanelItemBehaviour>().Init(this.cyclesLeaderboard.Cycles[i], i % 2 == 0);

                scrollableArea.ContentLength += 86;
            }

            // Runs after the rows are added so the new clones are also moved to the popup layer.
            this.transform.ChangeLayersRecursively("PopupLayer");
        }

        /// <summary>
        /// The players tab never fetches; it redraws the board passed to Init.
        /// </summary>
        void OnShowTopPlayers()
        {
            ActivateTab(topPlayersButton);
            ShowPlayersLeaderBoard();
        }

        void OnShowHouseLeaderBoard()
        {
            // Users without a house get a negative message, and the tab is neither activated nor
            // fetched.
            if (DataManager.Instance.Get<UserModel>().HouseId <= 0)
            {
                DataManager.Instance.Get<GameModel>().DisplayMessage(Language.Get("WF_ALERT_NEGATIVE_36"), SystemMessageType.Negative);
                return;
            }

            ActivateTab(topAlliancesButton);

            if (this.housesLeaderboard == null)
            {

                GetHousesLeaderboardCommand command = new GetHousesLeaderboardCommand(OnGetHouseLeaderboardSuccess, null);

                command.Execute();
            }
            else
            {
                ShowHousesLeaderBoard();
            }
        }

        void OnGetHouseLeaderboardSuccess(CommandResponse response)
        {
            this.housesLeaderboard = StringSerializationAPI.Deserialize<DG.DataStructures.HousesLeaderboard>(response.OriginalData);
            ShowHousesLeaderBoard();
        }

        void OnShowLikesLeaderBoard()
        {
            ActivateTab(topLikesButton);

            if (this.likesLeaderboard == null)
            {
                GetLikesLeaderboardCommand command = new GetLikesLeaderboardCommand(OnGetLikesLeaderboardSuccess, null);
                command.Execute();
            }
            else
            {
                ShowLikesLeaderBoard();
            }
        }

        void OnGetLikesLeaderboardSuccess(CommandResponse response)
        {
            this.likesLeaderboard = StringSerializationAPI.Deserialize<GameSparksLikesLeaderboard>(response.OriginalData);

            ShowLikesLeaderBoard();
        }

        /// <summary>
        /// Stores the players board, creates the pinned row once at (-440, 215, -50) and shows the
        /// players tab; a second call reuses the existing pinned row.
        /// </summary>
        public void Init(GameSparksUsersLeaderboard leaderboard)
        {
            this.usersLeaderboard = leaderboard;

            if (playerLeaderBoardItem == null)
            {
                playerLeaderBoardItem = GameObject.Instantiate(item.gameObject);
                playerLeaderBoardItem.transform.parent = content.transform.parent;
                playerLeaderBoardItem.transform.localPosition = new Vector3(-440.0f, 215.0f, -50.0f);
            }

            this.scrollableArea = GetComponent<tk2dUIScrollableArea>();

            ShowPlayersLeaderBoard();
        }

        void ShowHousesLeaderBoard()
        {

            this.CleanContent();

            // The current entry is flagged as the player's own before going to the pinned row,
            // which receives it even when it is null.
            if (housesLeaderboard.CurrentHouse != null)
            {
                housesLeaderboard.CurrentHouse.IsPlayerHouse = true;
            }

            this.playerLeaderBoardItem.GetComponent<LeaderboardPanelItemBehaviour>().Init(housesLeaderboard.CurrentHouse, false);



            int housesLength = housesLeaderboard.Houses.Length;

            scrollableArea.ContentLength = 0;

            // Unlike cycles, every house entry scrolls: Houses[0] sits at y 108 and Houses[1] at
            // 28.
            for (int i = 0; i < housesLength; i++)
            {
                GameObject houseItem = GameObject.Instantiate(item.gameObject);
                houseItem.transform.parent = content.transform;
                houseItem.transform.localPosition = new Vector3(panelItemXOffset, panelItemYOffset - i * panelItemYSpacing, panelItemZOffset);
                houseItem.GetComponent<LeaderboardPanelItemBehaviour>().Init(housesLeaderboard.Houses[i], i % 2 == 0);

                scrollableArea.ContentLength += 86;
            }

            this.transform.ChangeLayersRecursively("PopupLayer");
        }

        void ShowPlayersLeaderBoard()
        {
            this.CleanContent();

            if (usersLeaderboard.CurrentUser != null)
            {
                usersLeaderboard.CurrentUser.IsPlayer = true;
            }

            // Same pattern as houses: flag the current user, fill the pinned row, then add one
            // scrolling row per entry.
            this.playerLeaderBoardItem.GetComponent<LeaderboardPanelItemBehaviour>().Init(usersLeaderboard.CurrentUser, false);

            int userLenght = usersLeaderboard.Users.Length;

            scrollableArea.ContentLength = 0;

            for (int i = 0; i < userLenght; i++)
            {
                GameObject playerItem = GameObject.Instantiate(item.gameObject);
                playerItem.transform.parent = content.transform;
 
                playerItem.transform.localPosition = new Vector3(panelItemXOffset, panelItemYOffset - i * panelItemYSpacing, panelItemZOffset);
                playerItem.GetComponent<LeaderboardPanelItemBehaviour>().Init(usersLeaderboard.Users[i], i % 2 == 0);

                scrollableArea.ContentLength += 86;
            }

            this.transform.ChangeLayersRecursively("PopupLayer");
        }

        void ShowLikesLeaderBoard()
        {
            this.CleanContent();

            if (likesLeaderboard.CurrentUser != null)
                likesLeaderboard.CurrentUser.IsPlayer = true;

            
            // The likes board has the same CurrentUser and Users members as the users board, so
            // its rows are built the same way.
            this.playerLeaderBoardItem.GetComponent<LeaderboardPanelItemBehaviour>().Init(likesLeaderboard.CurrentUser, false);
       

            int userLenght = likesLeaderboard.Users.Length;
    

            scrollableArea.ContentLength = 0;

            // Add all other entries
            for (int i = 0; i < userLenght; i++)
            {
                GameObject playerItem = GameObject.Instantiate(item.gameObject);
                playerItem.transform.parent = content.transform;

                playerItem.transform.localPosition = new Vector3(panelItemXOffset, panelItemYOffset - i * panelItemYSpacing, panelItemZOffset);
                playerItem.GetComponent<LeaderboardPanelItemBehaviour>().Init(likesLeaderboard.Users[i], i % 2 == 0);

                scrollableArea.ContentLength += 86;
            }

            this.transform.ChangeLayersRecursively("PopupLayer");
        }

        /// <summary>
        /// Destroys every row under content and resets the scroll length to 200; the pinned row
        /// lives outside content and survives. Object.Destroy takes effect at the end of the frame,
        /// so the old rows are still children while the new ones are added.
        /// </summary>
        void CleanContent()
        {
            tk2dUIScrollableArea scrollableArea = GetComponent<tk2dUIScrollableArea>();
            scrollableArea.ContentLength = 200;

            foreach (Transform child in content)
            {
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }
    }
}
