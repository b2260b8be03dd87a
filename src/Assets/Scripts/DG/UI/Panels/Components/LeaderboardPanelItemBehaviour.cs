/*
 * Fills one leaderboard row in one of four layouts, chosen by the Init overload: player trophies,
 * player likes, per-cycle winners, or house standings. Each overload sets the visibility of the
 * shared child objects for its layout (trophy or likes icon, like counter, attack and defense
 * counts, cycle house sprite, visit button) and then writes the text. Rows for the local player or
 * the player's house get the blue background whatever isAlternate says. Visiting another player
 * uses the id kept in userId to reset the shared BattleModel to a Visit of that map.
 */
using System;
using UnityEngine;
using Zenrorel.Core;
using DG.Core;
using DG.VO;
using DG.Model;
using DG.DataStructures;
using DG.Utils;
using DG.Gameplay;
using DG.Stats;

namespace DG.UI.Panels.Components
{
	public class LeaderboardPanelItemBehaviour : DGBehaviour
	{
		public tk2dTextMesh			RankLabel;

		public tk2dSlicedSprite background;

		public tk2dTextMesh 		rank;
		public tk2dTextMesh 		playerName;

		public GameObject			attacksWonObject;
		public tk2dTextMesh 		attacksWonLabel;

		public GameObject			defensesWonObject;
		public tk2dTextMesh 		defensesWonLabel;

		public tk2dTextMesh 		number;

		public tk2dSprite trophiesNumberIcon;
		public tk2dSprite likesNumberIcon;

		public tk2dUIItem visitButton;
		public GameObject			likeObject;
		public tk2dTextMesh 		likesCountLabel;
		public tk2dSprite 			houseIcon;

		public Color goldColor;
		public Color silverColor;
		public Color bronzeColor;

		public tk2dSprite cycleHouseSprite;
		public tk2dTextMesh cycleHouseName;

		/// <summary>
		/// Id of the player shown in the row, used as the visit target; null when Init got a null
		/// entry.
		/// </summary>
		private string      userId;

		public void Init(GamesparksUserLeaderboardVO vo, bool isAlternate)
		{
			cycleHouseSprite.gameObject.SetActive(false);

			this.background.gameObject.SetActive(isAlternate);

			this.userId = vo != null ? vo.userId : null;

			this.trophiesNumberIcon.gameObject.SetActive(true);
			this.likesNumberIcon.gameObject.SetActive(false);

			likeObject.SetActive(true);
			attacksWonObject.SetActive(false);
			defensesWonObject.SetActive(false);

			if(vo != null)
			{
				// A match with the signed-in user's id marks the VO itself as the player's row and
				// hides the visit button, so the player is not offered a visit to their own map;
				// any other user gets the click handler.
				if(vo.userId == DataManager.Instance.Get<UserModel>().UserId)
				{
					vo.IsPlayer = true;
					this.visitButton.gameObject.SetActive(false);
				}
				else
				{
					this.visitButton.OnClick += OnVisitClicked;
				}

				this.rank.text			= vo.rank.ToString();
				this.playerName.text	= vo.userName;
				this.attacksWonLabel.text = vo.attacksWon+string.Empty;
				this.defensesWonLabel.text = vo.defensesWon+string.Empty;

				this.likesCountLabel.text = vo.likes+string.Empty;

				// A houseId of 0 or less is shown with sprite "house_default"; for example 4 gives
				// "house_4".
				if(vo.houseId > 0)
				{
					this.houseIcon.SetSprite("house_"+vo.houseId);
				}
				else
				{
					this.houseIcon.SetSprite("house_default");
				}

				// maxChars is set to the exact text length so the tk2d label has room for every
				// character of the counts.
				this.attacksWonLabel.maxChars = this.attacksWonLabel.text.Length;
				this.defensesWonLabel.maxChars = this.defensesWonLabel.text.Length;

				this.number.text = vo.trophies.ToString();

				// Only the top three ranks recolour RankLabel; other ranks keep whatever colour
				// the label already has.
				if(vo.rank == 1)
				{
					this.RankLabel.color = goldColor;
				}
				else if(vo.rank == 2)
				{
					this.RankLabel.color = silverColor;
				}
				else if(vo.rank == 3)
				{
					this.RankLabel.color = bronzeColor;
				}
			}
			else
			{
				// A null entry shows "?" in each text field and skips the player check below.
				this.rank.text			= "?";
				this.playerName.text	= "?";
				this.attacksWonLabel.text		= "?";
				this.defensesWonLabel.text	= "?";
				this.number.text 		= "?";
			}

			// Runs after the alternate setting, so the player's own row shows the blue background
			// even when isAlternate is false.
			if(vo!=null && vo.IsPlayer)
			{
				this.background.gameObject.SetActive(true);
				this.background.SetSprite ("box_list_blue");
			}
		}

		/// <summary>
		/// Cycle layout: RankLabel shows the localized cycle title with the cycle id, playerName
		/// shows the best player, and the cycle house sprite and name show the best house.
		/// RankLabel is set to white because this layout uses no medal colours.
		/// </summary>
		public void Init(CycleLeaderboard vo, bool isAlternate)
		{
			this.background.gameObject.SetActive(isAlternate);

			this.RankLabel.color = Color.white;

			this.trophiesNumberIcon.gameObject.SetActive(false);
			this.likesNumberIcon.gameObject.SetActive(false);
			likeObject.SetActive(false);

			attacksWonObject.SetActive(false);
			defensesWonObject.SetActive(false);

			this.RankLabel.text = string.Format(Language.Get("WFC_PANEL_CONTENT_2"), vo.CycleId);
			this.playerName.text = vo.BestPlayerName;

			if(vo.BestPlayerHouseId > 0)
			{
				this.houseIcon.SetSprite("house_"+vo.BestPlayerHouseId);
			}

			this.cycleHouseSprite.gameObject.SetActive(true);
			this.cycleHouseName.gameObject.SetActive(true);

			// A BestHouseId of 0 or less shows the localized fallback house name and leaves the
			// cycle house sprite unchanged.
			if(vo.BestHouseId > 0)
			{
				this.cycleHouseSprite.SetSprite("house_"+vo.BestHouseId);
				HouseVO houseVO = DataManager.Instance.Get<GameModel>().Get<HouseVO>(vo.BestHouseId);
				this.cycleHouseName.text = houseVO.LocalizedName();
			}
			else
			{
				this.cycleHouseName.text = Language.Get("WF_HOUSE_NAME_0");
			}

			likeObject.SetActive(false);
			visitButton.gameObject.SetActive(false);
			number.gameObject.SetActive(false);
		}

		/// <summary>
		/// Same flow as the trophy overload, but number shows the likes total beside the likes icon
		/// and the like counter stays hidden; attack and defense labels are written only in the "?"
		/// case.
		/// </summary>
		public void Init(GamesparksLikesLeaderboardVO vo, bool isAlternate)
		{
			cycleHouseSprite.gameObject.SetActive(false);

			this.background.gameObject.SetActive(isAlternate);

			this.userId = vo != null ? vo.userId : null;

			this.trophiesNumberIcon.gameObject.SetActive(false);
			this.likesNumberIcon.gameObject.SetActive(true);

			likeObject.SetActive(false);
			attacksWonObject.SetActive(false);
			defensesWonObject.SetActive(false);

			if(vo != null)
			{
				if(vo.userId == DataManager.Instance.Get<UserModel>().UserId)
				{
					vo.IsPlayer = true;
					this.visitButton.gameObject.SetActive(false);
				}
				else
				{
					this.visitButton.OnClick += OnVisitClicked;
				}

				this.rank.text			= vo.rank.ToString();
				this.playerName.text	= vo.userName;

				if(vo.houseId > 0)
				{
					this.houseIcon.SetSprite("house_"+vo.houseId);
				}

				this.number.text        = vo.likes.ToString();

				if(vo.rank == 1)
				{
					this.RankLabel.color = goldColor;
				}
				else if(vo.rank == 2)
				{
					this.RankLabel.color = silverColor;
				}
				else if(vo.rank == 3)
				{
					this.RankLabel.color = bronzeColor;
				}
			}
			else
			{
				this.rank.text			= "?";
				this.playerName.text	= "?";
				this.attacksWonLabel.text		= "?";
				this.defensesWonLabel.text	= "?";
				this.number.text 		= "?";
			}

			if(vo!=null && vo.IsPlayer)
			{
				this.background.gameObject.SetActive(true);
				this.background.SetSprite ("box_list_blue");
			}
		}

		/// <summary>
		/// House layout: no visit button, playerName holds the localized house name, number holds
		/// the house's medals, and attacks and defenses won are shown. The row is highlighted when
		/// HouseId equals the local user's HouseId.
		/// </summary>
		public void Init(HouseLeaderboardVO vo, bool isAlternate)
		{
			cycleHouseSprite.gameObject.SetActive(false);

			this.background.gameObject.SetActive(isAlternate);

			this.visitButton.gameObject.SetActive(false);

			this.trophiesNumberIcon.gameObject.SetActive(true);
			this.likesNumberIcon.gameObject.SetActive(false);

			likeObject.SetActive(false);

			attacksWonObject.SetActive(true);
			defensesWonObject.SetActive(true);

			if(vo != null)
			{
				HouseVO houseVO = DataManager.Instance.Get<GameModel>().Get<HouseVO>(vo.HouseId);

				if(vo.HouseId > 0)
				{
					this.houseIcon.SetSprite("house_"+vo.HouseId);
				}

				if(vo.HouseId == DataManager.Instance.Get<UserModel>().HouseId)
				{
					vo.IsPlayerHouse = true;
				}

				this.rank.text			= vo.Rank.ToString();
				this.playerName.text	= houseVO.LocalizedName();
				this.attacksWonLabel.text = vo.AttacksWon+string.Empty;
				this.defensesWonLabel.text = vo.DefensesWon+string.Empty;

				this.attacksWonLabel.maxChars = this.attacksWonLabel.text.Length;
				this.defensesWonLabel.maxChars = this.defensesWonLabel.text.Length;

				this.number.text = vo.Medals.ToString();

				if(vo.Rank == 1)
				{
					this.RankLabel.color = goldColor;
				}
				else if(vo.Rank == 2)
				{
					this.RankLabel.color = silverColor;
				}
				else if(vo.Rank == 3)
				{
					this.RankLabel.color = bronzeColor;
				}
			}
			else
			{
				this.rank.text			= "?";
				this.playerName.text	= "?";
				this.attacksWonLabel.text		= "?";
				this.defensesWonLabel.text	= "?";
				this.number.text 		= "?";
			}

			if(vo!=null && vo.IsPlayerHouse)
			{
				this.background.gameObject.SetActive(true);
				this.background.SetSprite ("box_list_blue");

			}
		}

		/// <summary>
		/// Logged with source "Leaderboard", then: reset the BattleModel, set type Visit and the
		/// stored userId as the map, record whether the local user has offensive units, close the
		/// popup and send OnBattleMenuButtonClicked to the state machine.
		/// </summary>
		private void OnVisitClicked()
		{
			AnalyticsManager.i.LogVisitFriend(userId, "Leaderboard");

			DataManager.Instance.Get<BattleModel>().ResetModel();
			DataManager.Instance.Get<BattleModel>().Type 			= BattleModel.BattleType.Visit;
			DataManager.Instance.Get<BattleModel>().MapId 			= this.userId;
			DataManager.Instance.Get<BattleModel>().AttackerHasUnits = DataManager.Instance.Get<BattleModel>().HasOffensiveUnits(DataManager.Instance.Get<UserModel>().UserId);

			Singleton<PopupManager>.Instance.Close();


			DungeonGame.FSM.SendEvent(BattleState.OnBattleMenuButtonClicked);
		}
	}

}
