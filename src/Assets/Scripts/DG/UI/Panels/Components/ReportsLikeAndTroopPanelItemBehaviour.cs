/*
 * Fills one report row for either a house gift or a like from another player through the matching
 * Init overload; both feed SetData with a localization key and a count, the gift count or 1 for a
 * like. The row offers a like-back button that sends LikeAUserCommand and bumps the shown count,
 * and a visit button that resets the shared BattleModel to a Visit of the sender's map. Init sets
 * only one of houseData and likeData per row, and the handlers read whichever is present.
 */
using System;
using DG.VO;
using UnityEngine;
using Zenrorel.Core;
using DG.Core;
using DG.Utils;
using DG.Commands.Net;
using DG.Stats;
using DG.Model;
using DG.Gameplay;

namespace DG.UI.Panels.Components
{
	public class ReportsLikeAndTroopPanelItemBehaviour : DGBehaviour
	{
		public tk2dTextMesh playerName;
		public tk2dTextMesh playerLikes;
		public tk2dSprite houseIcon;

		public tk2dUIItem likeButton;
		public tk2dSprite likeButtonSprite;
		public tk2dSlicedSprite background;

		public tk2dTextMesh label;

		public tk2dUIItem visitButton;

		private Color offColor;
		private string userId;

		private HouseGift houseData;
		private UserLike likeData;

		public void Init(HouseGift data, bool isAlternate)
		{
			this.houseData = data;
			this.userId = data.UserId;

			this.background.gameObject.SetActive(isAlternate);

			this.offColor = new Color(0f, 0.87f, 0.58f, 0.49f);

			this.SetData(data.Name, data.IsLiked, data.Likes, data.GiftCount, data.HouseId, data.UTCTime, "WF_PANEL_CONTENT_110");
		}

		public void Init(UserLike data, bool isAlternate)
		{
			this.likeData = data;
			this.userId = data.UserId;

			this.background.gameObject.SetActive(isAlternate);

			this.offColor = new Color(0f, 0.87f, 0.58f, 0.49f);

			this.SetData(data.Name, data.IsLiked, data.Likes, 1, data.HouseId, data.UTCTime, "WF_PANEL_CONTENT_111");
		}

		private void SetData(string name, bool isLiked, int likes, int count, int houseId, int timestamp, string locKey)
		{
			// Elapsed time is server UTC time minus the event timestamp in seconds; for example
			// 7200 becomes a two-hour TimeSpan, formatted and placed with the count into the
			// localized text.
			string textTime = Utils.Utils.FormatTimeSpan(TimeSpan.FromSeconds(DataManager.Instance.Get<ServerModel>().UTCTime - timestamp));
			this.label.text = string.Format(Language.Get(locKey), count, textTime);

			if(isLiked)
				this.DisableLike();
			else
				this.likeButton.OnClick += OnLikeClicked;


			this.playerLikes.text = likes.ToString();

			this.playerName.text =  name;

			if(houseId > 0)
			{
				this.houseIcon.SetSprite("house_"+houseId);
			}

			this.visitButton.OnClick += OnVisit;
		}

		private void OnVisit()
		{

			string userId = string.Empty;

			// likeData is checked before houseData; if neither is set the visit goes out with an
			// empty id.
			if(this.likeData != null)
			{
				userId = this.likeData.UserId;
			}
			else if(this.houseData != null)
			{
				userId = this.houseData.UserId;
			}

			AnalyticsManager.i.LogVisitFriend(userId, "Messages");

			DataManager.Instance.Get<BattleModel>().ResetModel();
			DataManager.Instance.Get<BattleModel>().Type 			=  BattleModel.BattleType.Visit;
			DataManager.Instance.Get<BattleModel>().MapId 			= userId;
			DataManager.Instance.Get<BattleModel>().AttackerHasUnits = DataManager.Instance.Get<BattleModel>().HasOffensiveUnits(DataManager.Instance.Get<UserModel>().UserId);

			Singleton<PopupManager>.Instance.Close();
			DungeonGame.FSM.SendEvent(BattleState.OnBattleMenuButtonClicked);
		}

		private void DisableLike()
		{
			this.likeButton.enabled = false;
			this.likeButtonSprite.color = this.offColor;

		}

		private void OnLikeClicked()
		{
			if(this.likeData != null)
			{
				this.likeData.IsLiked = true;
				this.likeData.Likes++;
			}
			else if(this.houseData != null)
			{
				this.houseData.IsLiked = true;
				this.houseData.Likes++;
			}

			// The shown count is re-read from the label and incremented, so the label must hold a
			// plain integer, as SetData writes it.
			this.playerLikes.text = (int.Parse(this.playerLikes.text) + 1)+string.Empty;
			// The handler is removed before the command runs, so later clicks send nothing.
			this.likeButton.OnClick -= OnLikeClicked;
			var command = new LikeAUserCommand(this.userId);
			command.Execute();

			this.DisableLike();
		}

		private void OnDestroy()
		{
			this.likeButton.OnClick -= OnLikeClicked;

			this.visitButton.OnClick -= OnVisit;
		}
	}
}
