/*
 * Fills one row of the friends list from a UserDataVO: name, trophies, likes, house icon and, when
 * the friend has a linked Facebook account and the local player is signed in to Facebook, a
 * profile picture that replaces the face placeholder. The like button sends a LikeAUserCommand and
 * updates the row in place. The visit button resets the shared BattleModel to a Visit of the
 * friend's map and hands control to the game state machine. IsInitialized is raised when the row
 * is ready, which is either at the end of Init or after the picture load reports back.
 */
using System;
using DG.Core;
using DG.Authentication;
using DG.Commands.Net;
using UnityEngine;
using Zenrorel.Core;
using DG.VO;
using DG.Model;
using DG.Gameplay;
using DG.Stats;
using DG.UI;

namespace DG.UI.Panels.Components
{
	public class FriendsPanelItemBehaviour : DGBehaviour
	{
		/// <summary>
		/// Raised only through OnInitialized; handlers must be attached before Init, because a row
		/// with no picture to load raises it during Init and not again.
		/// </summary>
		public event EventHandler IsInitialized;

		public tk2dTextMesh nameTextMesh;
		public tk2dTextMesh trophies;
		public tk2dTextMesh likes;
		public GameObject   face;

		public tk2dSprite houseIcon;

		public tk2dSlicedSprite background;

		public tk2dUIItem	visitButton;
		public tk2dUIItem 	likeButton;
		public tk2dSprite likeButtonSprite;

		/// <summary>
		/// Tint given to the like button sprite once the friend is liked; set in Awake.
		/// </summary>
		private Color offColor;

		private UserDataVO friendVO;
		private BattleModel    battleModel;

		private FacebookPictureLoader facebookPictureLoader;

		/// <summary>
		/// False only while a picture load is pending, which keeps OnInitialized from raising the
		/// event before the picture arrives.
		/// </summary>
		private bool isInitialized;

		private void Awake()
		{
			this.battleModel = DataManager.Instance.Get<BattleModel>();
			this.facebookPictureLoader = this.GetComponent<FacebookPictureLoader>();

			this.offColor = new Color(0f, 0.87f, 0.58f, 0.49f);
		}

		public void Init(UserDataVO vo, bool isAlternate)
		{
			this.isInitialized = true;

			this.background.gameObject.SetActive(isAlternate);

			this.nameTextMesh.text 	= vo.name;
			this.friendVO 					= vo;

			// A houseId of 0 or less leaves the icon's current sprite; otherwise, for example, 3
			// selects sprite "house_3".
			if(this.friendVO.houseId > 0)
			{
				this.houseIcon.SetSprite("house_"+this.friendVO.houseId);
			}

			this.nameTextMesh.text 	= vo.name;
			this.trophies.text 	= vo.trophies.ToString ();
			this.likes.text 	= vo.likes.ToString ();


			// Only the first Facebook entry starts a load, since the break ends the scan; without
			// Facebook sign-in or a picture loader no picture is requested and the row stays
			// ready.
			for(int i = 0, length = vo.externalPlatforms.Length; i < length; ++i)
			{
				if(vo.externalPlatforms[i].Platform == ExternalPlatform.Facebook)
				{
					if(ExternalAuthentication.Instance.IsAuthenticated(ExternalPlatform.Facebook))
					{
						if(this.facebookPictureLoader != null)
						{
							this.isInitialized = false;
							this.facebookPictureLoader.LoadPicture(vo.externalPlatforms[i].Id, OnPictureLoaded, OnPictureError, 61, 61);
							break;
						}
					}
				}
			}

			// An already liked friend gets a dimmed button and no click handler.
			if(vo.isLiked)
			{
				this.DisableFriendButton();
			}
			else
			{
				this.likeButton.OnClick += OnLikeClicked;
			}

			this.visitButton.OnClick += OnVisitClicked;

			this.OnInitialized();
		}

		private void OnVisitClicked()
		{
			AnalyticsManager.i.LogVisitFriend(this.friendVO.userId, "Friends");

			// Reset comes first so values left from an earlier battle are cleared before the visit
			// target is set.
			this.battleModel.ResetModel();
			this.battleModel.Type 			= BattleModel.BattleType.Visit;
			this.battleModel.MapId 			= this.friendVO.userId;
			this.battleModel.AttackerHasUnits = this.battleModel.HasOffensiveUnits(DataManager.Instance.Get<UserModel>().UserId);

			Singleton<PopupManager>.Instance.Close();


			DungeonGame.FSM.SendEvent(BattleState.OnBattleMenuButtonClicked);

		}

		private void DisableFriendButton()
		{
			this.likeButton.enabled = false;
			this.likeButtonSprite.color = this.offColor;

		}

		private void OnLikeClicked()
		{
			AnalyticsManager.i.LogLike("FriendsPanel", this.friendVO.likes);

			var command = new LikeAUserCommand(this.friendVO.userId);
			command.Execute();

			// The local copy and the label are updated straight after the command is issued, and
			// the button is disabled so this row cannot send a second like.
			this.friendVO.likes++;
			this.friendVO.isLiked = true;
			this.likes.text = this.friendVO.likes.ToString();
			this.DisableFriendButton();
		}


		private void OnDestroy()
		{
			this.likeButton.OnClick -= OnLikeClicked;

			this.visitButton.OnClick -= OnVisitClicked;
		}

		private void OnPictureLoaded(string userId, Texture texture)
		{

			if(this.gameObject != null)
			{
				// Builds a 61x61 sprite anchored at its centre (30.5, 30.5) from the texture,
				// gives it the placeholder's layer, tag, parent and position, then hides the
				// placeholder.
				var go = tk2dSprite.CreateFromTexture(texture, tk2dSpriteCollectionSize.ForTk2dCamera(), new Rect(0,0,61,61), new Vector2(30.5f,30.5f));
				go.layer = this.face.layer;
				go.tag = this.face.tag;
				go.transform.parent = this.face.transform.parent;
				go.transform.position =this.face.transform.position;

				this.face.SetActive(false);

				this.isInitialized = true;
				this.OnInitialized();
			}
		}

		private void OnPictureError(string error)
		{
			// A failed load still marks the row ready so listeners are not left waiting; the
			// placeholder face stays visible.
			this.isInitialized = true;
			this.OnInitialized();
		}

		private void OnInitialized()
		{
			if(this.IsInitialized != null && this.isInitialized)
			{
				this.IsInitialized(this, EventArgs.Empty);
			}
		}
	}
}
