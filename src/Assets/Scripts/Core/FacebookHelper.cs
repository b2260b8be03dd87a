using System;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

namespace DG.Core
{
	/// <summary>
	/// The game's access to the Facebook SDK: starts it once, and reads the player's friends through the Graph API.
	/// </summary>
	public static class FacebookHelper
	{
		public static event Action FacebookInitialized;

		public static bool IsInitialized
		{
			get { return FB.IsInitialized; }
		}

		public static void Init()
		{
			FB.Init(OnInitComplete);
		}

		private static void OnInitComplete()
		{
			if (FacebookInitialized != null)
			{
				FacebookInitialized();
			}
		}

		/// <summary>
		/// Reads the friends of a Facebook user with the given fields ("name,installed").
		/// </summary>
		public static void GetFriends(string userId, string fields, Action<IList<FacebookFriend>> onSuccess, Action<string> onError)
		{
			FB.API("/" + userId + "/friends?fields=" + fields, HttpMethod.GET, result =>
			{
				if (!string.IsNullOrEmpty(result.Error))
				{
					onError(result.Error);
					return;
				}

				IList<FacebookFriend> friends = new List<FacebookFriend>();
				foreach (JToken data in JObject.Parse(result.Text)["data"])
				{
					FacebookFriend friend = new FacebookFriend();
					friend.Id = (string)data["id"];
					friend.Installed = data["installed"] != null && (bool)data["installed"];
					friends.Add(friend);
				}
				onSuccess(friends);
			});
		}
	}
}
