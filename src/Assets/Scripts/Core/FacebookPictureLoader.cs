/*
 * Downloads a Facebook user's profile picture in a coroutine, then passes the user's id and
 * texture to one callback, or the request's error text to the other.
 */
using System;
using System.Collections;

using UnityEngine;

namespace DG.Core
{
	/// <summary>
	/// Downloads the profile picture of a Facebook user.
	/// </summary>
	public class FacebookPictureLoader : MonoBehaviour
	{
		public void LoadPicture(string facebookId, Action<string, Texture> onLoaded, Action<string> onError, int width, int height)
		{
			StartCoroutine(Load(facebookId, onLoaded, onError, width, height));
		}

		private IEnumerator Load(string facebookId, Action<string, Texture> onLoaded, Action<string> onError, int width, int height)
		{
			WWW www = new WWW("https://graph.facebook.com/" + facebookId + "/picture?width=" + width + "&height=" + height);
			// Yielding the request resumes the coroutine once the download has finished or failed.
			yield return www;

			if (www.error != null)
			{
				onError(www.error);
			}
			else
			{
				onLoaded(facebookId, www.texture);
			}
			www.Dispose();
		}
	}
}
