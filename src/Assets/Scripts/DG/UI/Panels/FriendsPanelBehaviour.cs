/*
 * Loads friends from each authenticated external platform, merges them, and lists them in a
 * scrolling popup. Awake creates one ExternalPlatformData per authenticated platform, and Init
 * starts a load for each. Google Play is marked loaded straight away. Facebook fetches friends,
 * resolves the installed ones to game users through a command, then marks itself loaded, and
 * failures also mark it loaded. Once every entry is loaded, the lists are de-duplicated, sorted by
 * trophies and laid out as item rows. IsInitialized fires when all rows report in, or right away
 * if there are no friends. The Facebook button either opens an invite or starts authentication,
 * and a successful authentication reloads that platform.
 */
using System;
using System.Collections.Generic;
using DG.Authentication;
using DG.Commands.Net;
using DG.Core;
using DG.DataStructures;
using DG.UI.Panels.Components;
using DG.Utils;
using DG.VO;
using Zenrorel.Commands;
using Zenrorel.Core;
using Zenrorel.Net;
using UnityEngine;
using Logger = DG.Utils.Logger;
using Zenrorel.IO;

namespace DG.UI.Panels
{
	public class FriendsPanelBehaviour : DGBehaviour
	{
		/// <summary>
		/// Raised once all item rows have initialized, or immediately when there are no friends to
		/// show.
		/// </summary>
		public event EventHandler IsInitialized;

		/// <summary>
		/// Row positions: y = 270 - row * 75. For example, row 2 sits at y 120.
		/// </summary>
		private const int panelItemXOffset = -445;
		private const int panelItemYOffset = 270;
		private const int panelItemYSpacing = 75;
		private const int panelItemZOffset = -16;

		public FriendsPanelItemBehaviour item;
		public Transform content;
		public tk2dTextMesh InfoLabel;
		public tk2dUIItem facebookButton;
        public tk2dTextMesh facebookButtonText;
        public tk2dTextMesh friendsInfoLabel;

        public GameObject friendsIcon;
		
		private IDictionary<ExternalPlatform, ExternalPlatformData> externalPlatformFriends;

		private List<ExternalPlatformVO> authenticatedPlatforms;

		/// <summary>
		/// The number of rows the current LoadPanel call expects to hear back from.
		/// </summary>
		private int friendsToLoad;

		/// <summary>
		/// The count of item IsInitialized callbacks received since Awake, compared against
		/// friendsToLoad.
		/// </summary>
		private int itemInitialized;
		
		void Awake()
		{
			externalPlatformFriends = new Dictionary<ExternalPlatform, ExternalPlatformData>();
			itemInitialized = 0;
			//only include authenticated platforms
			authenticatedPlatforms = ExternalAuthentication.Instance.GetExternalAuthenticatedPlatforms();
			for(int index = 0, length = authenticatedPlatforms.Count; index < length; index++)
			{
				// Dictionary.Add throws on a duplicate key, so each platform may appear only once
				// in the authenticated list.
				externalPlatformFriends.Add(authenticatedPlatforms[index].Platform, new ExternalPlatformData());
			}

			Logger.Log(this + " externalPlatformFriends Count " + externalPlatformFriends.Count);

            friendsIcon.SetActive(false);
            friendsInfoLabel.text = Language.Get("WF_PANEL_CONTENT_12_ANDROID");
            // Sets maxChars to the length of the localized text so that none of it is cut off.
            friendsInfoLabel.maxChars = friendsInfoLabel.text.Length;

        }
		
		void OnEnable()
		{
			facebookButton.OnClick += FacebookButtonClick;
			ExternalAuthentication.Instance.Authenticated += OnUserAuthenticated;
		}
		
		void OnDisable()
		{
			facebookButton.OnClick -= FacebookButtonClick;
			ExternalAuthentication.Instance.Authenticated -= OnUserAuthenticated;
		}

		
		public void Init()
		{
			LoadFriends(authenticatedPlatforms);
		}

		private void FacebookButtonClick()
		{
			if (ExternalAuthentication.Instance.IsAuthenticated(ExternalPlatform.Facebook))
			{
				ExternalAuthentication.Instance.ShowInviteDialog(ExternalPlatform.Facebook);
			}
			else
			{
				// An entry must exist before authentication, because the reload after it indexes
				// the dictionary by platform and would throw without one.
				if(!externalPlatformFriends.ContainsKey(ExternalPlatform.Facebook))
				{
					externalPlatformFriends.Add(ExternalPlatform.Facebook, new ExternalPlatformData());
				}
				ExternalAuthentication.Instance.Authenticate(ExternalPlatform.Facebook);
			}
		}

		private void OnUserAuthenticated(object sender, ExternalAuthenticationEventArgs e)
		{
			// Passes false for the popup's Close button while friends reload after authentication.
			PopupManager.Instance.EnableButtons(PopupManager.PopupButton.Close, false);
			switch(e.Platform)
			{
				case ExternalPlatform.Facebook:
					ExternalAuthentication.Instance.LinkWithGameSparks(e.Platform, ExternalPlatformAction.UpdateExisting);
					break;
				
			}
			LoadFriends(e.Platform);
		}

		private void LoadFriends(List<ExternalPlatformVO> externalPlatforms)
		{
			var length = externalPlatforms.Count;
			// With no authenticated platforms, the panel is shown empty, which raises
			// IsInitialized straight away.
			if(length > 0 )
			{
				for(var i = 0; i < length; i++)
				{
					LoadFriends(externalPlatforms[i].Platform);
				}
			}
			else
			{
				LoadPanel();
			}
		}

		private void LoadFriends(ExternalPlatform externalPlatform)
		{
			
			Logger.Log(this + " LoadFriends " + externalPlatform);

			// A platform that is not authenticated is never marked loaded, which holds back the
			// all-loaded check in SetInitialized.
			if(ExternalAuthentication.Instance.IsAuthenticated(externalPlatform))
			{
				switch(externalPlatform)
				{
					case ExternalPlatform.GooglePlayGameServices:
						// Google Play contributes no friends and only counts as loaded.
						if(!externalPlatformFriends[externalPlatform].IsInitialized)
						{
							SetInitialized(externalPlatform);
						}
					break;
					case ExternalPlatform.Facebook:
						if(!externalPlatformFriends[externalPlatform].IsInitialized)
						{
							// The request is skipped if the platform has already loaded.
							FacebookHelper.GetFriends(FB.UserId, "name,installed", OnFacebookFriendsLoaded, OnFacebookFriendsError);
						}
					break;
				}
			}
			UpdateFacebookButton();
		}
		
		private void OnFacebookFriendsLoaded(IList<FacebookFriend> result)
		{
			Logger.Log(this + " OnFacebookFriendsLoaded " + result.Count);
			var length = result.Count;
			// The array keeps one slot per friend. Friends without the game leave a null slot, so
			// [A, B(not installed), C] becomes [A, null, C].
			var externalIds = new string[length];
			for(var index = 0; index < length; index++)
			{
				if(result[index].Installed)
				{
					externalIds[index] = result[index].Id;
				}
			}
			GetUsersData(ExternalPlatform.Facebook, externalIds);
		}
		
		private void OnFacebookFriendsError(string error)
		{
			Logger.Log(this + " OnFacebookFriendsError " + error);
			SetInitialized(ExternalPlatform.Facebook);
		}

		private void GetUsersData(ExternalPlatform externalPlatform, string[] platformFriends)
		{
			
			Logger.Log(this + " GetUsersData " + externalPlatform);
			// A failed lookup still marks the platform loaded, so the merge is not blocked.
			var command = new GetUserDatasFromExternalIdsCommand(externalPlatform, platformFriends, OnGetUserDatasFromExternalIdsSuccess, error => SetInitialized(externalPlatform));
			command.Execute();
		}
		
		private void OnGetUserDatasFromExternalIdsSuccess(CommandResponse response)
		{
			Logger.Log(this + " OnGetUserDatasFromExternalIdsSuccess " + response);
			var data = response.OriginalData.Deserialize<UserDataFromExternalIdsResult>();
			// The platform comes from the response data, and it must already have an entry or the
			// indexer below throws.
			var platform = (ExternalPlatform) data.ExternalPlatform;
			var externalIds = data.ExternalIds;
			for(int index = 0 , length = data.Users.Length; index < length; index++)
			{
				externalPlatformFriends[platform].Friends.Add(data.Users[index]);
			}
			SetInitialized(platform);
		}
		
		private void SetInitialized(ExternalPlatform externalPlatform)
		{
			Logger.Log(this + " SetInitialized " + externalPlatform);
			// Every platform that has an entry must reach this call before the merge runs.
			externalPlatformFriends[externalPlatform].IsInitialized = true;
			var allPlatformsInitialized = true;
			foreach(var pair in externalPlatformFriends)
			{
				if(!pair.Value.IsInitialized)
				{
					allPlatformsInitialized = false;
					break;
				}
			}
			
			if(allPlatformsInitialized)
			{
				Logger.Log(" allPlatformsInitialized ");

				MergeAndShowFriends();
			}
		}

		private void MergeAndShowFriends()
		{
			Logger.Log(this + " MergeAndShowFriends ");

			var allFriends = new List<UserDataVO>();
			foreach(var pair in externalPlatformFriends)
			{
				for(int index = 0 , length = pair.Value.Friends.Count ; index < length; index++)
				{
					// List.Contains relies on UserDataVO's Equals to decide whether a user from
					// two platforms is listed once.
					if(!allFriends.Contains(pair.Value.Friends[index]))
					{
						allFriends.Add(pair.Value.Friends[index]);
					}
				}
			}
			// Sorts in descending order, because f2 is compared with f1. Trophies 300 and 500 give
			// 500 first.
			allFriends.Sort((f1, f2) => { return f2.trophies.CompareTo(f1.trophies); });
			
			LoadPanel(allFriends);
		}
		
		private void UpdateFacebookButton()
		{
			if (ExternalAuthentication.Instance.IsAuthenticated(ExternalPlatform.Facebook))
			{
				facebookButtonText.text = Language.Get ("WF_GENERAL_BUTTON_68");
			}
			else 
				facebookButtonText.text = Language.Get ("WF_GENERAL_BUTTON_12");
		}

		private void LoadPanel(IList<UserDataVO> friends = null)
		{
			Logger.Log(this + " LoadPanel " + (friends == null ? "No Friends" : friends.Count.ToString()));

			// Unity's overloaded null check is true for a destroyed object, so a load that
			// finishes after destruction does nothing.
			if(gameObject != null)
			{
				if(friends != null && friends.Count > 0)
				{
					InfoLabel.gameObject.SetActive(false);
				}
				var itemYOffset = 0;
				// Reset, then grown by 90 per row. For example, 4 friends give a length of 360.
				gameObject.GetComponent<tk2dUIScrollableArea>().ContentLength = 0;
				var childCount = content.transform.childCount;
				if(friends != null && friends.Count > 0)
				{
					friendsToLoad = friends.Count;
					Logger.Log(" friendsToLoad " + friendsToLoad);
					for(var index = 0; index < friendsToLoad; index++)
					{
						FriendsPanelItemBehaviour itemBehaviour;
						// Existing child rows are reused, and only the shortfall is instantiated.
						if(index < childCount)
						{
							itemBehaviour = content.transform.GetChild(index).GetComponent<FriendsPanelItemBehaviour>();
						}
						else
						{
							itemBehaviour = Instantiate(item);	
						}
						itemBehaviour.gameObject.transform.parent = content.transform;
						itemBehaviour.gameObject.transform.localPosition = new Vector3(panelItemXOffset,panelItemYOffset + ( itemYOffset * -panelItemYSpacing), panelItemZOffset);
						itemBehaviour.IsInitialized += OnItemInitialized;
						// Even rows (0, 2, …) get true for the alternate flag.
						itemBehaviour.Init(friends[index], (itemYOffset % 2 == 0));
						gameObject.GetComponent<tk2dUIScrollableArea>().ContentLength += 90;
						
						itemYOffset++;
					}
					
					// Surplus rows left over from an earlier, longer list are destroyed.
					for(var index = friendsToLoad; index < childCount; index++)
					{
						Destroy(content.transform.GetChild(index).gameObject);
					}
				}
				else
				{
					OnInitialized();
				}
				Utils.Utils.ChangeLayersRecursively(transform, "PopupLayer");
			}
		}

		private void OnItemInitialized(object sender, EventArgs e)
		{
			Logger.Log(this + " OnItemInitialized ");
			(sender as FriendsPanelItemBehaviour).IsInitialized -= OnItemInitialized;

			itemInitialized++;
			// Fires the panel event once the count reaches the number of rows expected.
			if(itemInitialized == friendsToLoad)
			{
				OnInitialized();
			}
		}

		private void OnInitialized()
		{
			Logger.Log(this + " OnInitialized ");
			if(IsInitialized != null)
			{
				IsInitialized(this, System.EventArgs.Empty);
			}
		}

		private void OnDestroy()
		{
		}
	}
}
