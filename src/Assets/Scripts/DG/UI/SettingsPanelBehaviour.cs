/*
 * Drives the settings popup. Awake loads saved music and sound flags and the Facebook login state
 * into the controls, attaches every button handler and fills in the version and user id labels.
 * Toggles write back to PlayerConfig and start or stop audio through SoundManager. Language
 * buttons switch the active language. Social buttons open external pages, and the Facebook button
 * logs in or out. Login and logout events from ExternalAuthentication arrive only while the panel
 * is enabled, and they update the toggle text and the account link. OnDestroy removes the handlers
 * Awake attached.
 */
using UnityEngine;
using Zenrorel.Core;
using DG.Core;
using DG.Authentication;
using DG.Utils;
using DG.Model;


namespace DG.UI
{
	public class SettingsPanelBehaviour : DGBehaviour
	{
		/// <summary>
		/// Language management
		/// </summary>
		public tk2dTextMesh languageLabel;
		public tk2dUIItem frButton;
		public tk2dUIItem enButton;
		
		/// <summary>
		/// Version
		/// </summary>
		public tk2dTextMesh versionLabel;
		public tk2dTextMesh idLabel;

		/// <summary>
		/// Music and sound buttons
		/// </summary>
		public tk2dUIToggleButton musicButton;
		public tk2dUIToggleButton soundButton;
		
		/// <summary>
		/// Facebook
		/// </summary>
		public tk2dUIItem facebookButton;
		public tk2dTextMesh facebookToggleOnText;
		public tk2dTextMesh facebookToggleOffText;
		/// <summary>
		/// App-scheme link tried first when the Facebook app is installed. facebookAddress is the
		/// web fallback.
		/// </summary>
		private string facebookApp = "fb://profile/000000000000000";
		private string facebookAddress = "http://facebook.com/examplestudio";
		private bool isFacebookConnected;


		public tk2dUIItem helpButton;
		public tk2dUIItem rateButton;
		public tk2dUIItem supportButton;
		public tk2dUIItem likeUsButton;
		public tk2dUIItem followUsButton;
		public tk2dUIItem discussButton;
		public tk2dUIItem promoButton;

		private string redditUrl = "http://www.reddit.com/r/WinterForts/";
		private string supportUrl = "http://studio.example/support/";
		private UserModel userModel;
		/// <summary>
		/// Created on the first help click and reused after that.
		/// </summary>
		private TutorialPopupBehaviour tutorialPopup;

		private void OnFollowUs(){
            DG.Utils.Utils.OpenURL("https://twitter.com/examplestudio");
        }

		/// <summary>
		/// On Android, the installed-package check chooses between the app link and the web page.
		/// </summary>
		private void OnLikeUs(){
            if(checkPackageAppIsPresent("com.facebook.katana"))
            {
				Utils.Utils.OpenURL(facebookApp);
			}
            else
            {
				Utils.Utils.OpenURL(facebookAddress);
			}
        }

		/// <summary>
		/// Walks the installed package list through Android JNI calls and returns true on the first
		/// package whose name compares equal to the argument. It returns false if none match or the
		/// list is empty.
		/// </summary>
		private bool checkPackageAppIsPresent(string package)
        {
            AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

            AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity" );

            AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");

            AndroidJavaObject appList = packageManager.Call<AndroidJavaObject>("getInstalledPackages", 0);

            int size = appList.Call<int>("size");
            
            for(int i = 0; i < size; i++){

                AndroidJavaObject appInfo = appList.Call<AndroidJavaObject>("get",i) ;

                string packageNew = appInfo.Get<string>("packageName");
                if(packageNew.CompareTo(package) == 0)
                    return true;
            }
            return false;

        }

		private void OpenFacebookPageiOS(){
			// Reads the time since level load around opening the app link. If one second or less
			// has passed, it also opens the web address.
			float timeStamp = Time.timeSinceLevelLoad;
			Utils.Utils.OpenURL(facebookApp);
			if(Time.timeSinceLevelLoad-timeStamp <= 1.0f){
				Utils.Utils.OpenURL(facebookAddress);
			}
		}

		private void OnDiscuss(){
			Utils.Utils.OpenURL(redditUrl);
		}

		private void OnSupport(){
			Utils.Utils.OpenURL(supportUrl);
		}

		private void OnRate(){
			Utils.Utils.OpenURL("https://play.google.com/store/apps/details?id=com.example.strategy.winterforts"); 
		}
		
		/// <summary>
		/// The setter keeps the on and off texts mutually exclusive, and it skips either text when
		/// it is not assigned.
		/// </summary>
		private bool IsFacebookConnected
		{
			get { return isFacebookConnected; }
			set
			{
				isFacebookConnected = value;
				if (facebookToggleOnText != null)
				{
					facebookToggleOnText.gameObject.SetActive(isFacebookConnected);
				}

				if (facebookToggleOffText != null)
				{
					facebookToggleOffText.gameObject.SetActive(!isFacebookConnected);
				}
			}
		}

		
		private void Awake()
		{
			userModel = DataManager.Instance.Get<UserModel>();

			frButton.OnClick += SetLanguageFr;
			enButton.OnClick += SetLanguageEn;
			
			// Saved values are applied before the toggle handlers are attached, so these
			// assignments reach no handler here.
			musicButton.IsOn = PlayerConfig.Instance.Music;
			soundButton.IsOn = PlayerConfig.Instance.Sound;
			// Read once here. Later changes arrive only through the events subscribed in OnEnable.
			IsFacebookConnected = ExternalAuthentication.Instance.IsAuthenticated(ExternalPlatform.Facebook);
			
			musicButton.OnToggle += OnToggleMusic;
			soundButton.OnToggle += OnToggleSound;
			facebookButton.OnClick += OnClickFacebook;
			helpButton.OnClick += OnHelpButtonClick;
			rateButton.OnClick += OnRate;
			supportButton.OnClick += OnSupport;
			likeUsButton.OnClick += OnLikeUs;
			followUsButton.OnClick += OnFollowUs;
			discussButton.OnClick += OnDiscuss;
			promoButton.OnClick += OnPromo;

			versionLabel.text = VersionNumber.getVersion();
			idLabel.text = "Id: " + DataManager.Instance.Get<UserModel>().UniqId;
			
			// Puts the whole panel on the popup layer so it draws with other popups.
			Utils.Utils.ChangeLayersRecursively(transform, "PopupLayer");
		}

		private void OnPromo(){
			PopupHelper.DisplayPromo();
		}

		private void OnEnable()
		{
			// Subscribed while enabled and removed in OnDisable, so a disabled panel gets no auth
			// events.
			ExternalAuthentication.Instance.Authenticated += OnUserAuthenticated;
			ExternalAuthentication.Instance.Disconnected += OnUserDisconnected;
		}

		private void OnDisable()
		{
			ExternalAuthentication.Instance.Authenticated -= OnUserAuthenticated;
			ExternalAuthentication.Instance.Disconnected -= OnUserDisconnected;
		}

		private void OnDestroy()
		{
			frButton.OnClick -= SetLanguageFr;
			enButton.OnClick -= SetLanguageEn;
			
			musicButton.OnToggle -= OnToggleMusic;
			soundButton.OnToggle -= OnToggleSound;
			facebookButton.OnClick -= OnClickFacebook;
			helpButton.OnClick -= OnHelpButtonClick;
			rateButton.OnClick -= OnRate;
			supportButton.OnClick -= OnSupport;
			likeUsButton.OnClick -= OnLikeUs;
			followUsButton.OnClick -= OnFollowUs;
			discussButton.OnClick -= OnDiscuss;
			promoButton.OnClick -= OnPromo;
		}

		
		private void OnHelpButtonClick()
		{
			// Closes the current popup before showing the tutorial.
			PopupManager.Instance.CloseButtonClicked();

			// Unity's overloaded null check also treats a destroyed popup as null, so a new one is
			// created in that case. Otherwise the existing popup is reset and shown again.
			if(tutorialPopup == null)
			{
				GameObject gameObject = (GameObject)Instantiate(Resources.Load ("Prefabs/Popups/TutorialPopup"));
				tutorialPopup = gameObject.GetComponent<TutorialPopupBehaviour>();
				tutorialPopup.Reset(true);
			}
			else
			{
				tutorialPopup.Reset(true);
			}
		}
		
		
		private void OnToggleMusic(tk2dUIToggleButton obj)
		{
			// The new state is saved first. Music stops when switched off, and the manage track is
			// then passed to PlayMusic in both cases.
			PlayerConfig.Instance.Music = obj.IsOn;
			
			if (!obj.IsOn)
			{
				SoundManager.i.StopMusic();
			}

			SoundManager.i.PlayMusic(SoundManager.i.music_manage);
		}
		
		
		private void OnToggleSound(tk2dUIToggleButton obj)
		{
			PlayerConfig.Instance.Sound = obj.IsOn;
				
			// The ambient loop follows the sound toggle: it plays when on and stops when off.
			if (obj.IsOn)
			{
				SoundManager.i.PlaySound(SoundManager.i.ambient_loop, true);
			}
			else
			{
				SoundManager.i.StopSound(SoundManager.i.ambient_loop);
			}
		}
		
		
		private void OnClickFacebook()
		{
			// Acts on the cached flag. The flag itself changes only when the matching auth event
			// arrives.
			if (IsFacebookConnected)
			{
				ExternalAuthentication.Instance.Disconnect(ExternalPlatform.Facebook);
			}
			else
			{
				ExternalAuthentication.Instance.Authenticate(ExternalPlatform.Facebook);
			}
		}
		
		private void OnUserAuthenticated(object sender, ExternalAuthenticationEventArgs e)
		{
			// Only Facebook events are handled; other platforms fall through the switch unchanged.
			switch (e.Platform)
			{
				case ExternalPlatform.Facebook:
					IsFacebookConnected = true;
					// After login, the platform is linked to the existing game account with the
					// UpdateExisting action.
					ExternalAuthentication.Instance.LinkWithGameSparks(e.Platform, ExternalPlatformAction.UpdateExisting);
					
					break;
			}
		}
		
		private void OnUserDisconnected(object sender, ExternalAuthenticationEventArgs e)
		{
			switch (e.Platform)
			{
				case ExternalPlatform.Facebook:
					IsFacebookConnected = false;
					// After logout, the platform link is removed from the game account.
					ExternalAuthentication.Instance.UnlinkWithGameSparks(e.Platform);
					
					break;
			}
		}

		private void SetLanguageEn()
		{
			this.setLanguage (LanguageCode.EN);
		}
		
		private void SetLanguageFr()
		{
			this.setLanguage (LanguageCode.FR);
		}
		
		/// <summary>
		/// Both language buttons route through here to Language.SwitchLanguage.
		/// </summary>
		private void setLanguage( LanguageCode languageCode ){
			Language.SwitchLanguage (languageCode);
		}
	}
}
