/*
 * Drives the main gameplay scene. Init pulls models from DataManager, keeps the screen awake,
 * resets the time scale, hands the Config component to ConfigModel and initializes ads; StartGame
 * then begins Facebook setup. While the component is enabled, error-level log messages go to the
 * server through LogCommand. Static accessors find the scene's DungeonGame once and cache it,
 * together with its PlayMakerFSM and three tk2d cameras.
 */
using System;
using DG.Commands.Net;
using DG.Core;
using DG.Input;
using DG.Model;
using Zenrorel.Core;
using UnityEngine;

namespace DG.Gameplay
{
	/// <summary>
	/// Event data whose Item is set once by the constructor and is read-only outside it.
	/// </summary>
	public class ItemEventArgs: EventArgs
	{
		public ItemEventArgs(ItemBehaviour item)
		{
			Item = item;
		}
		
		public ItemBehaviour Item {
			get;
			private set;
		}
	}
		
  /// <summary>
  /// Classe de gestion de la partie Gameplay
  /// </summary>
  [RequireComponent(typeof(Config))]
  [AddComponentMenu("DungeonPark/Core/DungeonParkGame")]
  public class DungeonGame: Game {

		private static DungeonGame game;

		private PlayMakerFSM playMakerFSM;

		public enum GameMode {Game, Battle}
		public GameMode gameMode = GameMode.Game;

		public MapGestures mapGestures;

		private UserModel userModel;
		
		private tk2dCamera hudCamera;
		private tk2dCamera gameCamera;
		private tk2dCamera popupCamera;

		/// <summary>
		/// Found with FindObjectOfType on first use and then cached; it stays null when the scene
		/// has none, which FSM checks for but the camera getters below do not.
		/// </summary>
		public static DungeonGame Instance{
			get {
				if(game==null)
					game = FindObjectOfType(typeof(DungeonGame)) as DungeonGame;
				
				return game;
			}
		}

		/// <summary>
		/// The 'new' modifier hides an inherited FSM member; the component lookup runs once and is
		/// then cached.
		/// </summary>
		public new static PlayMakerFSM FSM {
			get {
				if(Instance != null){
					if(Instance.playMakerFSM==null){
						Instance.playMakerFSM = Instance.GetComponent<PlayMakerFSM>();
					}			
					return Instance.playMakerFSM;
				}
				return null;
			}
		}
		
		public static tk2dCamera HUDCamera {
			get {
				if(Instance.hudCamera == null){
					// The tag search runs only until a camera is cached; later calls reuse it.
					Instance.hudCamera = GameObject.FindGameObjectWithTag("HUDCamera").GetComponent<tk2dCamera>();
				}
				return Instance.hudCamera;
			}
		}

		public static tk2dCamera PopupCamera {
			get {
				if(Instance.popupCamera == null){
					Instance.popupCamera = GameObject.FindGameObjectWithTag("PopupCamera").GetComponent<tk2dCamera>();
				}
				return Instance.popupCamera;
			}
		}

		public static tk2dCamera GameCamera {
			get {
				if(Instance.gameCamera == null){
					Instance.gameCamera = UnityEngine.Camera.main.GetComponent<tk2dCamera>();
				}
				return Instance.gameCamera;
			}
		}

		public override void Init() {

			// Expects DataManager to already hold UserModel and ConfigModel components.
			userModel = Core.DataManager.Instance.Get<UserModel>();	

  		// Game manager
  		GameManager.Instance.MessageActivated = true;
  				
			// Sleep
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			
		    // On retablit le timeScale au cas où
		    Time.timeScale = 1.0f;

			// Config
            Core.DataManager.Instance.Get<ConfigModel>().AppConfig = this.GetComponent<Config>();

            Singleton<AdsManager>.Instance.Init();
		}
		
		void OnEnable(){
			// Paired with the removal in OnDisable, so logs are forwarded only while the component
			// is enabled.
			Application.logMessageReceived += HandleLog;
		}

		void OnDisable(){
			if (DataManager.Instance != null) {
				DataManager.Instance.Get<MapModel> ().ResetModel ();
				DataManager.Instance.Get<UnitModel> ().ResetModel ();
			}
			Application.logMessageReceived -= HandleLog; 
		}

		void HandleLog(string logString, string stackTrace, LogType type){
			// Warnings and plain log messages are not sent.
			if(type == LogType.Error || type == LogType.Exception || type == LogType.Assert){
				LogCommand log = new LogCommand(
					logString,
					stackTrace, //pile d'appels
					type.ToString() //type d'erreur
					);
				log.Execute();
			}
		}

		/// <summary>
		/// Démarre le jeu
		/// </summary>
		public override void StartGame() {
			// If Facebook is already initialized, nothing runs here, so ActivateApp is not called.
			if(!FacebookHelper.IsInitialized)
			{
				FacebookHelper.Init();
				FacebookHelper.FacebookInitialized += OnFacebookInitialized;
			}
		}

		private static void OnFacebookInitialized()
		{
			// Removes itself so that ActivateApp runs once per subscription.
			FacebookHelper.FacebookInitialized -= OnFacebookInitialized;
			FB.ActivateApp();
		}
	}
}
