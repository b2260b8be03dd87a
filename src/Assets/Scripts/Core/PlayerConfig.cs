/*
 * Holds player settings, mostly in PlayerPrefs. The lazily created Instance writes a default for
 * each of six keys that is missing, and the properties then read and write those keys directly
 * with no caching. NextRatePopupPrompt is the exception, because it is stored as a tag on the
 * UserModel from DataManager.
 */
using UnityEngine;
using DG.Model;
using Zenrorel.Core;

namespace DG.Core {
	public class PlayerConfig {
		private static PlayerConfig instance;

		public enum ServerList
		{
			DEV = 1,
			QA,
			STAGING,
			PROD
		}

		public PlayerConfig()
		{
		}

		public static PlayerConfig Instance
		{
			get
			{
				// Defaults are written only on first access and only for absent keys, so saved
				// choices survive restarts.
				if(instance == null) {
					instance = new PlayerConfig();

					if(!PlayerPrefs.HasKey("sound"))
						PlayerPrefs.SetInt("sound", 1);

					if(!PlayerPrefs.HasKey("music"))
						PlayerPrefs.SetInt("music", 1);

					if(!PlayerPrefs.HasKey("Server"))
						PlayerPrefs.SetInt("Server", (int)ServerList.PROD);

					if(!PlayerPrefs.HasKey("ServiceUrl"))
						PlayerPrefs.SetString("ServiceUrl", "wss://service.gamesparks.net/websockets/YOUR_API_KEY");

					if(!PlayerPrefs.HasKey("NextRatePopupPrompt"))
						PlayerPrefs.SetInt("NextRatePopupPrompt", 1);

					if(!PlayerPrefs.HasKey("DeviceId"))
						PlayerPrefs.SetString("DeviceId", string.Empty);
						
				}

				return instance;
			}
		}

		public ServerList Server {
			get{
				// Casts the stored int without checking it; the default from Instance is PROD,
				// whose value is 4 because DEV starts at 1.
				return (ServerList)PlayerPrefs.GetInt("Server");
			}
			set {
				PlayerPrefs.SetInt("Server", (int)value);
			}
		}

		public string ServiceUrl {
			get {
				return PlayerPrefs.GetString("ServiceUrl");
			}
			set {
					PlayerPrefs.SetString("ServiceUrl", value);
			}
		}
		
		public string DeviceId {
			get {
				return PlayerPrefs.GetString("DeviceId");
			}
			set {
				PlayerPrefs.SetString("DeviceId", value);
			}
		}

		public int NextRatePopupPrompt {
			get {
				// Needs a UserModel on DataManager; the PlayerPrefs default for this key is not
				// read here.
				return Core.DataManager.Instance.Get<Model.UserModel>().GetIntTag("NextRatePopupPrompt");
			}
			set {
				Core.DataManager.Instance.Get<Model.UserModel>().AddTag("NextRatePopupPrompt", value);
			}
		}

		public bool Sound {
			get {
				// Any stored value other than 1 reads as false, and Music below works the same
				// way.
				if(PlayerPrefs.GetInt("sound") == 1)
					return true;
				
				return false;
			}
			set {
				if(value) {
					PlayerPrefs.SetInt("sound", 1);
				} else {
					PlayerPrefs.SetInt("sound", 0);
				}
			}
		}

		public bool Music {
			get {
				if(PlayerPrefs.GetInt("music") == 1)
					return true;
				
				return false;
			}
			set {
				if(value) {
					PlayerPrefs.SetInt("music", 1);
				} else {
					PlayerPrefs.SetInt("music", 0);
				}
			}
		}
	}
}
