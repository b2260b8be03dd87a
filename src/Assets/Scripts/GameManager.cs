using System;
using UnityEngine;
using DG.Core;
using DG.Model;
using DG.UI;
using DG.VO;
using GameSparks;
using GameSparks.Api.Messages;
using UnionAssets.FLE;
using Zenrorel.Core;

/// <summary>
/// Keeps the game's state between scenes: it registers the models, holds the authentication result and the start flags,
/// relays the server's messages to the models and loads the game's scenes.
/// </summary>
public class GameManager : Singleton<GameManager>
{
    public delegate void ServiceMessageHandler(object sender, ServiceMessageEventArgs args);

    /// <summary>
    /// Raised for each message the server pushes, while MessageActivated is set.
    /// </summary>
    public event ServiceMessageHandler MessageReceived;

    private const string ManagementScene = "DungeonParkManagement";
    private const string BattleScene = "DungeonParkBattle";

    private float lastActivityTime;

    // Authentication
    public bool AuthSucess;
    public bool RetryConnection;
    public string DeviceId;
    public string DeviceOS;

    // Scene to load after the clean scene
    public string NextSceneToLoad;

    // Game state
    public bool MessageActivated;
    public bool isSavegameNeeded;
    public bool checkforIdle;
    public bool shouldGameReloadOnResume = true;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        ScriptMessage.Listener += OnScriptMessage;
    }

    private void OnDestroy()
    {
        ScriptMessage.Listener -= OnScriptMessage;
    }

    /// <summary>
    /// Registers the models, once: the first scene can be loaded again while the data manager stays.
    /// MapModel reads the user, unit and config models when it starts, so they come before it.
    /// </summary>
    public void Init()
    {
        DataManager dataManager = DataManager.Instance;

        if (dataManager.Get<ServerModel>() != null)
        {
            return;
        }

        dataManager.Set<ServerModel>();
        dataManager.Set<ConfigModel>();
        dataManager.Set<GameModel>();
        dataManager.Set<PrefabModel>();
        dataManager.Set<UserModel>();
        dataManager.Set<UnitModel>();
        dataManager.Set<MapModel>();
        dataManager.Set<BattleModel>();
    }

    #region Scenes

    public void LoadManagement()
    {
        Application.LoadLevel(ManagementScene);
    }

    public void LoadBattle()
    {
        Application.LoadLevel(BattleScene);
    }

    /// <summary>
    /// Starts the game again from the first scene.
    /// </summary>
    public void ReloadGame()
    {
        PreLoading.Reload();
    }

    #endregion

    #region Popups

    /// <summary>
    /// Tells the player that the server does not answer, then starts the game again.
    /// </summary>
    public void ShowNoConnectionPopup()
    {
        AndroidMessage message = AndroidMessage.Create(Language.Get("WF_OS_CONNECTION_3"), Language.Get("WF_OS_CONNECTION_5"), Language.Get("WF_GENERAL_BUTTON_44"));
        message.addEventListener("complete", OnNoConnectionClose);
    }

    private void OnNoConnectionClose(CEvent e)
    {
        e.dispatcher.removeEventListener("complete", OnNoConnectionClose);
        ReloadGame();
    }

    /// <summary>
    /// Shows the rate popup when it is enabled and its next prompt time has come.
    /// </summary>
    /// <returns>True when the popup is shown.</returns>
    public bool ShowRateMe()
    {
        GameConfig gameConfig = DataManager.Instance.Get<ConfigModel>().GameConfig;
        int now = DataManager.Instance.Get<ServerModel>().UTCTime;

        if (!gameConfig.IsRateUsEnabled || now < PlayerConfig.Instance.NextRatePopupPrompt)
        {
            return false;
        }

        PopupHelper.DisplayRateGame(now);
        return true;
    }

    #endregion

    #region Server messages

    private void OnScriptMessage(ScriptMessage message)
    {
        if (!MessageActivated || MessageReceived == null)
        {
            return;
        }

        ServiceMessageType type;
        if (!Enum.TryParse<ServiceMessageType>(message.ExtCode, out type))
        {
            Debug.LogWarning("GameManager - unknown server message " + message.ExtCode);
            return;
        }

        MessageVO messageVO = new MessageVO();
        messageVO.Type = type;
        messageVO.Data = message.Data;

        MessageReceived(this, new ServiceMessageEventArgs(messageVO));
    }

    #endregion

    private void Update()
    {
        // Idle watchdog of the home: after GameConfig.NoActivityPopupTime seconds without a touch,
        // the player is disconnected and the game starts again once the popup is closed
        if (!checkforIdle || Input.GetMouseButton(0))
        {
            lastActivityTime = Time.realtimeSinceStartup;
            return;
        }

        GameConfig gameConfig = DataManager.Instance.Get<ConfigModel>().GameConfig;
        if (Time.realtimeSinceStartup - lastActivityTime >= gameConfig.NoActivityPopupTime)
        {
            checkforIdle = false;
            GameSparksApi.disconnect();
            ShowNoConnectionPopup();
        }
    }

    private void OnApplicationPause(bool paused)
    {
        // Back from another application: the game started again from the server's state,
        // unless the game itself opened that application (ads, purchases, achievements)
        if (!paused && shouldGameReloadOnResume && MessageActivated)
        {
            ReloadGame();
        }
    }
}
