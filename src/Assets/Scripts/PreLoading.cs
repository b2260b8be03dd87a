/*
 * Drives the boot scene. Awake makes sure each manager object exists, sets up logging, picks the
 * sprite platform from the screen width and falls back to English. Start checks reachability: with
 * no network it shows a popup that reloads the scene, otherwise it requests server settings and
 * applies them to GameSparks. StartGame then connects and polls until GameSparks is available,
 * then runs external authentication. Success and failure there both lead to device authentication,
 * whose completion either retries or loads the next scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Commands;
using DG.Commands.Net;
using DG.Core;
using DG.Stats;
using DG.Utils;
using GameSparks.Api.Responses;
using Zenrorel.Commands;
using Zenrorel.Core;
using Zenrorel.Net;
using SimpleJson;
using PridaTor.Core;
using UnityEngine;
using UnionAssets.FLE;
using DG.Authentication;
using GameSparks.Core;
using Logger = DG.Utils.Logger;


public class PreLoading : MonoBehaviour
{
    /// <summary>
    /// Optional; StartGame fires its trigger only when one is assigned.
    /// </summary>
    public Animator animator;
    
    /// <summary>
    /// Prefabs cloned only when no object with the matching name is already in the scene.
    /// </summary>
    public GameObject CUDLR;
    public GameObject ExternalAuthenticationManagerPrefab;

    /// <summary>
    /// Cloned in StartGame rather than Awake, so it appears only after the server-settings request
    /// has set GameSparksSettings.
    /// </summary>
    public GameObject GameSparksManager;
    public GameObject UpsightHelperPrefab;
    public GameObject SoundManagerPrefab;
    public GameObject AnalyticsManagerPrefab;
    public GameObject AdColonyHelperPrefab;
    public GameObject AdjustPrefab;
    public GameObject GameManagerPrefab;

    /// <summary>
    /// Holds the latest device authentication command and is replaced on every retry.
    /// </summary>
    private DeviceAuthenticationCommand authenticationCommand;

    #region UNITY
    /// <summary>
    /// Cleared on every Awake; being static, it keeps that value when Reload brings this scene
    /// back.
    /// </summary>
    public static bool firstLoad = true;
    /// <summary>
    /// Seconds StartGame waits before the first SetReady check; the loop time below is the gap
    /// between later checks.
    /// </summary>
    private static float checkConnectionStartTime = 1.4f;
    private static float checkConnectionLoopTime = 0.3f;

    private void Awake()
    {
        firstLoad = false;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        GameManager.Instance.Init();

        // Reads the Server value stored before Start's request may overwrite it, so the debug
        // console and its log target follow the setting already in PlayerConfig.
        if (PlayerConfig.Instance.Server == PlayerConfig.ServerList.DEV ||
            PlayerConfig.Instance.Server == PlayerConfig.ServerList.QA ||
            PlayerConfig.Instance.Server == PlayerConfig.ServerList.STAGING)
        {
            GameObject cudlr = GameObject.Find("CUDLR");

            if (cudlr == null)
            {
                cudlr = Instantiate(CUDLR);
                cudlr.name = "CUDLR";
                // Only the console clone is marked here to survive scene loads.
                DontDestroyOnLoad(cudlr);
            }

            Logger.AddTarget(Logger.LogTargets.CUDLRLog);
        }

        Logger.AddTarget(Logger.LogTargets.NativeLog);
        Logger.Log("Logger Ready");

        // Each block below looks an object up by name, clones its prefab if it is missing, and
        // gives the clone that exact name so later Find calls match it.
        GameObject externalAuthenticationManager =
            GameObject.Find("ExternalAuthenticationManager");
        if (externalAuthenticationManager == null)
        {
            externalAuthenticationManager = Instantiate(ExternalAuthenticationManagerPrefab);
            externalAuthenticationManager.name = "ExternalAuthenticationManager";
        }  
     
        GameObject soundManager = GameObject.Find("SoundManager");
        if (soundManager == null)
        {
            soundManager = Instantiate(SoundManagerPrefab);
            soundManager.name = "SoundManager";
        }
        // The SoundManager lookup just above must come first so the logo jingle has a manager to
        // play on.
        SoundManager.i.PlaySound(SoundManager.i.sfx_jingle_logo_company);

        GameObject upsightHelper = GameObject.Find("UpsightHelper");
        if(upsightHelper == null)
        {
            upsightHelper = Instantiate(UpsightHelperPrefab);
            upsightHelper.name = "UpsightHelper";
        }

        GameObject adjust = GameObject.Find("Adjust");
        if (adjust==null)
        {
            adjust = Instantiate(AdjustPrefab);
            adjust.name = "Adjust";
        }

        GameObject adColonyHelper = GameObject.Find("AdColonyHelper");
        if(adColonyHelper == null)
        {
            adColonyHelper = Instantiate(AdColonyHelperPrefab);
            adColonyHelper.name = "AdColonyHelper";
        }

        GameObject analyticsManager = GameObject.Find("AnalyticsManager");
        if(analyticsManager == null)
        {
            analyticsManager = Instantiate(AnalyticsManagerPrefab);
            analyticsManager.name = "AnalyticsManager";
        }

        GameObject gameManager = GameObject.Find("GameManager");
        if (gameManager == null)
        {
            gameManager = Instantiate(GameManagerPrefab);
            gameManager.name = "GameManager";
        }

        GameObject notificationManager = GameObject.Find("NotificationManager");
        if (notificationManager == null)
        {
            // Built from an empty GameObject with the component added, since no prefab is used for
            // this one.
            notificationManager = new GameObject();
            notificationManager.name = "NotificationManager";
            notificationManager.AddComponent <NotificationManager>();
        }

        #region globalsettings result
        float device_dpi = Screen.dpi;
        int w = 0;
        int h = 0;

        Resolution res = Screen.currentResolution;
        w = res.width;
        h = res.height;

        // Widths above 1280 pick the "2x" sprite set and widths of 1280 or less pick "1x"; for
        // example, 1920 gives "2x" and 1280 gives "1x".
        if (w >= 2048)
        {
            tk2dSystem.CurrentPlatform = "2x";
        }
        else
        if (w > 1280)
        {
            tk2dSystem.CurrentPlatform = "2x";
        }
        else
        {
            tk2dSystem.CurrentPlatform = "1x";
        }
        #endregion
        // Only English and French are kept; any other current language is switched to English.
        IList<LanguageCode> authorizedLanguages = new List<LanguageCode>
        {
            LanguageCode.EN,
            LanguageCode.FR
        };
        LanguageCode currentLanguage = Language.CurrentLanguage();

        if (!authorizedLanguages.Contains(currentLanguage))
        {
            Language.SwitchLanguage(LanguageCode.EN);
        }
    }

    private void Start()
    {
        bool isNetwork;
        // check connection 
        switch (Application.internetReachability)
        {
            case NetworkReachability.ReachableViaCarrierDataNetwork:
                isNetwork = true;
                break;
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                isNetwork = true;
                break;
            // Covers NotReachable, the only remaining reachability value.
            default:
                isNetwork = false;
                break;
        }

        if (isNetwork == false)
        {
            ShowNoInternetPopup();
        }
        else
        {
            string url = "http://services.example/winterforts/server/get/?version={0}";
            // VersionNumber.Number fills the {0} placeholder in the query string.
            url = string.Format(url, VersionNumber.Number);
            Debug.LogWarning(url);
            WWW www = new WWW(url);
            // The coroutine goes on to StartGame whether or not the request succeeds.
            StartCoroutine(WaitForRequest(www));
        }
    }

    private void OnEnable()
    {
        DG.Utils.Logger.Log("" + this + " OnEnable");

        Singleton<ExternalAuthentication>.Instance.Authenticated +=
            ExternalPlatformAuthenticated;

        Singleton<ExternalAuthentication>.Instance.AuthenticationFailed +=
            ExternalPlatformAuthenticationFailed;
    }

    private void OnDisable()
    {
        DG.Utils.Logger.Log("" + this + " OnDisable");

        // Checks that the singleton and each event still exist before unsubscribing, since this
        // can run while objects are being torn down.
        if (Singleton<ExternalAuthentication>.Instance != null)
        {
            if (Singleton<ExternalAuthentication>.Instance.Authenticated != null)
            {
                Singleton<ExternalAuthentication>.Instance.Authenticated -=
                    ExternalPlatformAuthenticated;
            }

            if (Singleton<ExternalAuthentication>.Instance.AuthenticationFailed != null)
            {
                Singleton<ExternalAuthentication>.Instance.AuthenticationFailed -=
                    ExternalPlatformAuthenticationFailed;
            }
        }
    }

    private void ShowNoInternetPopup()
    {
        AndroidMessage message = AndroidMessage.Create(Language.Get("WF_OS_CONNECTION_3"), Language.Get("WF_OS_CONNECTION_5"), Language.Get("WF_GENERAL_BUTTON_44"));
        // Closing the popup reloads this scene, so the whole check starts over.
        message.addEventListener("complete", OnNoConnectionClose);
    }

    private void OnNoConnectionClose(CEvent e)
    {
        // The listener is removed before the reload so the dispatcher keeps no reference to this
        // handler.
        e.dispatcher.removeEventListener("complete", OnNoConnectionClose);
        Reload();
    }
    /// <summary>
    /// Waits for the download, then applies the reply if it parses and reports success. HTTP
    /// errors, exceptions and a false success flag are logged or passed over, and StartGame runs in
    /// every case with the settings already in place.
    /// </summary>
    private IEnumerator WaitForRequest(WWW www)
    {
        yield return www;

        // check for errors
        if (www.error == null)
        {
            Debug.Log("WWW Ok!");
            try
            {
                ServerVersionResponse response = SimpleJson.SimpleJson.DeserializeObject<ServerVersionResponse>(www.text);
                if (response.success)
                {
                    ServerVersionResult data = response.data;

                    // Non-numeric text makes Parse throw before anything is assigned, so Server,
                    // ApiKey and ApiSecret stay unchanged and the catch logs the message.
                    int serverId = Int32.Parse(data.server);


                    PlayerConfig.Instance.Server = (PlayerConfig.ServerList)serverId;
                    // The API secret arrives encrypted in the token field and is decrypted with
                    // the configured key.
                    string apiSecret = Encryption.DESDecrypt(data.token, Config.ENCRYPTION_KEY);


                    GameSparksSettings.ApiKey = data.api_key;
                    GameSparksSettings.ApiSecret = apiSecret;

                    // DEV and QA set both debug and preview, STAGING sets preview only, PROD
                    // clears both; any other value leaves the flags as they were.
                    switch (PlayerConfig.Instance.Server)
                    {
                        case PlayerConfig.ServerList.DEV:
                        case PlayerConfig.ServerList.QA:
                            GameSparksSettings.DebugBuild = true;
                            GameSparksSettings.PreviewBuild = true;
                            break;

                        case PlayerConfig.ServerList.STAGING:
                            GameSparksSettings.DebugBuild = false;
                            GameSparksSettings.PreviewBuild = true;
                            break;

                        case PlayerConfig.ServerList.PROD:
                            GameSparksSettings.DebugBuild = false;
                            GameSparksSettings.PreviewBuild = false;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Server version error: " + e.Message);
            }
        }
        else
        {
            Debug.LogError("WWW Error: " + www.error);
        }
        StartGame();
    }

    private void StartGame()
    {
        GameObject gameSparksManager = GameObject.Find("GameSparksManager");
        if (gameSparksManager == null)
        {
            // On a first run the manager is cloned; when Reload brings the scene back and one
            // already exists, the connection is dropped and restarted instead.
            gameSparksManager = Instantiate(GameSparksManager);
            gameSparksManager.name = "GameSparksManager";
        }
        else
        {
            GameSparks.GameSparksApi.disconnect();
            GameSparks.GameSparksApi.beginConnect();
        }

        AnalyticsManager.i.StartSession();
        // Invoke finds the method by its name string, so renaming SetReady would stop this call
        // from reaching it.
        Invoke("SetReady", checkConnectionStartTime);
        if (animator)
        {
            animator.SetTrigger(Animator.StringToHash("OnPlay"));
        }
    }

    /// <summary>
    /// Reschedules itself until GameSparks is available; for example, success on the third check
    /// comes 1.4 + 0.3 + 0.3 = 2.0 seconds after StartGame.
    /// </summary>
    private void SetReady()
    {
        Debug.Log("SetReady");
        Logger.Log("SetReady");

        if (GameSparks.GameSparksApi.isAvailable)
        {
            OnGameSparksAvailable();
        }
        else
        {
            Invoke("SetReady", checkConnectionLoopTime);
        }
    }

    private void OnGameSparksAvailable()
    {
        Logger.Log("OnGameSparksAvailable");
        Logger.Log("OnGameSparksAvailable - UNITY_ANDROID");
        // Either outcome of this call reaches AuthenticateToGamesparks through the handlers below,
        // so a failed external sign-in does not block loading.
        Singleton<ExternalAuthentication>.Instance.Authenticate(ExternalPlatform.GooglePlayGameServices);
    }

    private void ExternalPlatformAuthenticated(object sender, ExternalAuthenticationEventArgs e)
    {
        DG.Utils.Logger.Log("ExternalPlatformAuthenticated " + e.Platform);
        AuthenticateToGamesparks();
    }

    private void ExternalPlatformAuthenticationFailed(object sender, ExternalAuthenticationEventArgs e)
    {
        DG.Utils.Logger.Log("ExternalPlatformAuthenticationFailed " + e.Platform);
        AuthenticateToGamesparks();
    }

    private void AuthenticateToGamesparks()
    {
        // Unsubscribed first so that a later Authenticated or AuthenticationFailed event cannot
        // start a second device authentication.
        Singleton<ExternalAuthentication>.Instance.Authenticated -=
            ExternalPlatformAuthenticated;

        Singleton<ExternalAuthentication>.Instance.AuthenticationFailed -=
            ExternalPlatformAuthenticationFailed;

        DG.Utils.Logger.Log("" + this + "  AuthenticateToGamesparks");

        string deviceId = string.Empty;
        string deviceOS = GS.GSPlatform.DeviceOS;


        // A null or empty stored id is replaced once with the platform's id; later runs reuse the
        // value in PlayerConfig.
        if (PlayerConfig.Instance.DeviceId == null || PlayerConfig.Instance.DeviceId == string.Empty)
        {
            PlayerConfig.Instance.DeviceId = GS.GSPlatform.DeviceId;
        }
        deviceId = PlayerConfig.Instance.DeviceId;

        authenticationCommand = new DeviceAuthenticationCommand(deviceId, deviceOS, AuthenticationCommandCompleted, null);
        authenticationCommand.Execute();
    }

    private void AuthenticationCommandCompleted(CommandResponse response)
    {
        // Both events are logged before the outcome is checked, so they are recorded on success
        // and failure alike.
        AnalyticsManager.i.LogEvent(AnalyticsManagerEvents.MISC_Authentification_Checked);
        AnalyticsManager.i.LogEvent(AnalyticsManagerEvents.MISC_BackEnd_InfoRequest);

        if (GameManager.Instance.AuthSucess)
        {
            if (GameManager.Instance.RetryConnection)
            {
                // Retries with GameManager's stored id and OS, and this same handler runs again,
                // so retries go on while RetryConnection stays true.
                authenticationCommand = new DeviceAuthenticationCommand(GameManager.Instance.DeviceId, GameManager.Instance.DeviceOS, AuthenticationCommandCompleted, null);
                authenticationCommand.Execute();
            }
            else
            {
                // Loads the next scene asynchronously once authentication succeeds without a retry
                // request.
                Application.LoadLevelAsync("DungeonParkLoading");
            }
        }
        else
        {
            // On failure it only logs, and the app stays on this scene.
            Logger.Log("" + this + " Authentication Auth Error");
        }
    }

    /// <summary>
    /// Reloads the boot scene by name; its Awake runs again with firstLoad already false.
    /// </summary>
    public static void Reload()
    {
        Application.LoadLevel("DungeonParkPreLoading");
    }

    #endregion
}

/// <summary>
/// Shape of the server-settings JSON reply, whose members are matched to JSON keys by name during
/// deserialization.
/// </summary>
public class ServerVersionResponse
{
    public ServerVersionResult data;
    public bool success;
    public string error;

    /// <summary>
    /// Parameterless constructor the deserializer can use to create the object.
    /// </summary>
    public ServerVersionResponse() { }
}

public class ServerVersionResult
{
    public ServerVersionResult() { }

    /// <summary>
    /// Values arrive as strings; WaitForRequest parses server into an integer and decrypts token.
    /// </summary>
    public string version { get; set; }
    public string server { get; set; }
    public string is_cycle { get; set; }
    public string url { get; set; }
    public string api_key { get; set; }
    public string token { get; set; }
}
