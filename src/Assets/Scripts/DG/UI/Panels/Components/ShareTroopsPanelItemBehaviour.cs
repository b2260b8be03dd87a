/*
 * Fills one row of a troop-request list from a GetTroopsRequestData and handles the row's like and
 * share buttons. Init must run first, because it stores the request whose UserId the click
 * handlers send. A row for the player's own request hides the buttons and the sent-troops count
 * and shows the requested marker. Other rows wire up the like and share handlers. Sharing runs
 * SendTroopGiftCommand, and when that command reports Completed the row raises OnGiveTroop to its
 * listeners. OnDestroy detaches the button handlers and drops every OnGiveTroop listener.
 */
using System;
using DG.Commands.Net;
using UnityEngine;
using DG.Stats;
using DG.Core;
using DG.Model;

namespace DG.UI.Panels.Components
{
	public class ShareTroopsPanelItemBehaviour : DGBehaviour
	{
	    public tk2dTextMesh playerName;
	    public tk2dTextMesh playerLikes;
	    public tk2dSprite houseIcon;
	    public tk2dUIItem shareButton;
	    public tk2dSprite shareButtonSprite;
	    
	    public tk2dUIItem likeButton;
	    public tk2dSprite likeButtonSprite;

        public tk2dSlicedSprite background;

	    public tk2dTextMesh troopsSentLabel;

	    public GameObject requested;

	    private Color offColor;
	    private GetTroopsRequestData data;

	    public event Action OnGiveTroop;

	    public void Init(GetTroopsRequestData data, bool isAlternate)
	    {
            this.data = data;
            // Compares the requester with the logged-in user to choose between the own-request
            // layout and the shareable layout.
            if (data.UserId == DataManager.Instance.Get<UserModel>().UserId)
            {
                // Its the current user , who has requested for troops.
                likeButton.gameObject.SetActive(false);
                shareButton.gameObject.SetActive(false);
                troopsSentLabel.transform.parent.gameObject.SetActive(false);
                requested.SetActive(true);
                background.SetSprite("box_list_blue");
            }
            else
            {
                // Only alternate rows show the background, so the list appears striped.
                background.gameObject.SetActive(isAlternate);
                // Must be set before DisableLike below, which tints the like sprite with this
                // color. The own-request branch never sets it.
                offColor = new Color(0f, 0.87f, 0.58f, 0.49f);
                troopsSentLabel.text = string.Format(Language.Get("WF_PANEL_CONTENT_93_BIS"), data.HouseUnitGifts);

                if (data.IsLiked)
                    DisableLike();
                else
                    likeButton.OnClick += OnLikeClicked;

                shareButton.OnClick += OnShareClicked;
                playerLikes.text = data.Likes.ToString();
            }

	        playerName.text = data.Name;

	        // A HouseId of 0 or less keeps the default icon. For example, HouseId 3 loads sprite
	        // "house_3".
	        if(data.HouseId > 0)
	            houseIcon.SetSprite("house_" + data.HouseId);
	    }

        private void DisableLike()
        {
            likeButton.enabled = false;
            likeButtonSprite.color = offColor;
        }

	    private void OnLikeClicked()
        {
            // The handler is detached first, so each row sends at most one like.
            likeButton.OnClick -= OnLikeClicked;
            LikeAUserCommand command = new LikeAUserCommand(data.UserId);
            command.Execute();
            DisableLike();
        }

	    private void OnShareClicked()
        {
	        SendTroopGiftCommand command = new SendTroopGiftCommand(data.UserId);
            command.Completed += SendTroopGiftCommandComplete;
            command.Execute();

            // Logs the gift with the sender's own house id, taken from UserModel rather than from
            // the request.
            AnalyticsManager.i.LogSendUnit(data.UserId, DataManager.Instance.Get<UserModel>().HouseId, true);
        }

	    private void SendTroopGiftCommandComplete(object sender, EventArgs e)
	    {
	        if (OnGiveTroop != null)
                OnGiveTroop();
	    }

	    void OnDestroy()
	    {
	        likeButton.OnClick -= OnLikeClicked;
            shareButton.OnClick -= OnShareClicked;
            OnGiveTroop = null;
	    }
	}
}
