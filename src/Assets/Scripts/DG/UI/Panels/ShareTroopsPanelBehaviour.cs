/*
 * Shows the house troop-sharing panel. On Init it fetches pending troop requests and top-player
 * data, then builds one row per request and fills counters for own troops, troops still givable
 * and unit generation time. Rows report gifts through their OnGiveTroop event, which lowers the
 * local givable count. The request button sends at most one troop request per panel instance. That
 * request's reply clears the rows and repeats the fetch through the same completion handler.
 */
using Zenrorel.Core;
using DG.Commands.Net;
using DG.Core;
using DG.Model;
using DG.UI.Panels.Components;
using DG.Utils;
using Holoville.HOTween;
using System;
using System.Collections.Generic;
using tk2dUI;
using UnityEngine;
using DG.Stats;

namespace DG.UI.Panels
{
  public class ShareTroopsPanelBehaviour : DGBehaviour
  {
    private const int panelItemXOffset = -440;
    private const int panelItemYOffset = 190;
    private const int panelItemYSpacing = 75;
    private const int panelItemZOffset = -25;
    public ShareTroopsPanelItemBehaviour item;
    public Transform content;
    public tk2dUIItem requestButton;
    public tk2dTextMesh myTroopsLabel;
    public tk2dTextMesh giveTroopsLabel;
    public tk2dTextMesh InfoLabel;
    public tk2dTextMesh topPlayerNameLabel;
    public tk2dTextMesh topPlayerThrophyLabel;
    public tk2dTextMesh topPlayerSendLabel;
    public tk2dSprite topPlayerHouseIcon;

    private tk2dUIScrollableArea scrollableArea;
    /// <summary>
    /// This capacity is passed to Init; requesting is refused once the house troop count reaches
    /// it.
    /// </summary>
    private int maxTroops;
    // NUMBER OF TROOPS THAT THE PLAYER CAN GIVE.
    private int givableTroopsCount;
    // HAS REQUESTED TROOPS, CAN ONLY DO ONCE.
    private bool hasRequestedTroops;

    public void Init(int maxTroops)
    {
      this.maxTroops = maxTroops;
      scrollableArea = GetComponent<tk2dUIScrollableArea>();
      GetTroopsRequestsCommand cmd = new GetTroopsRequestsCommand();
      cmd.Completed += OnGetTroopsRequestsCompleted;
      cmd.Execute();
      Utils.Utils.ChangeLayersRecursively(transform, "PopupLayer");
    }

    private void OnGetTroopsRequestsCompleted(object sender, EventArgs e)
    {
      // The handler unsubscribes through the sender, so it serves both the Init fetch and the
      // refetch after a request without piling up subscriptions.
      GetTroopsRequestsCommand cmd = sender as GetTroopsRequestsCommand;
      cmd.Completed -= OnGetTroopsRequestsCompleted;
      List<GetTroopsRequestData> list = cmd.troopsRequests;
      givableTroopsCount = cmd.GiveableTroopsCount;
      TopPlayerData topPlayer = cmd.topPlayer;
      // A missing top player, or a house id of 0 or less, shows placeholders and the default house
      // sprite.
      if (topPlayer != null && topPlayer.HouseId > 0)
      {
        topPlayerNameLabel.text = topPlayer.Name;
        topPlayerThrophyLabel.text = topPlayer.TotalTrophy.ToString();
        topPlayerSendLabel.text = topPlayer.GivenTroops.ToString();
        topPlayerHouseIcon.SetSprite("house_" + topPlayer.HouseId);
      }
      else
      {
        topPlayerNameLabel.text = "?";
        topPlayerThrophyLabel.text = string.Empty;
        topPlayerSendLabel.text = string.Empty;
        topPlayerHouseIcon.SetSprite("house_default");
      }
      int position = 0;
      foreach (GetTroopsRequestData data in list)
      {
        GameObject instance = GameObject.Instantiate(item.gameObject);
        instance.GetComponent<ShareTroopsPanelItemBehaviour>().Init(data, position % 2 == 0);
        instance.GetComponent<ShareTroopsPanelItemBehaviour>().OnGiveTroop += OnTroopsGiven;
        instance.transform.parent = content.transform;
        // Rows start at y 190 and step down 75, so row 2 sits at 40. Content length grows by 87
        // per row on top of its current value, which is 200 after CleanContent.
        instance.transform.localPosition = new Vector3(panelItemXOffset, panelItemYOffset - position * panelItemYSpacing, panelItemZOffset);
        scrollableArea.ContentLength += 87.0f;
        position++;
      }
      myTroopsLabel.text = string.Format(Language.Get("WF_PANEL_CONTENT_91"), DataManager.Instance.Get<UnitModel>().HouseTroops.Count, maxTroops);
      giveTroopsLabel.text = string.Format(Language.Get("WF_PANEL_CONTENT_92"), givableTroopsCount, DataManager.Instance.Get<ConfigModel>().GameConfig.MaxHouseUnits);
      // The generation time setting is divided by 3600 before formatting, so 7200 gives 2.
      InfoLabel.text = string.Format(Language.Get("WF_PANEL_CONTENT_94"), DataManager.Instance.Get<ConfigModel>().GameConfig.HouseUnitGenerationTime / 3600);
      InfoLabel.maxChars = InfoLabel.text.Length;
      Utils.Utils.ChangeLayersRecursively(transform, "PopupLayer");
    }

    private void OnTroopsGiven()
    {
      // Gifts that arrive at zero are ignored, so the counter does not go negative.
      if (givableTroopsCount > 0)
      {
        givableTroopsCount--;
        giveTroopsLabel.text = string.Format(Language.Get("WF_PANEL_CONTENT_92"), givableTroopsCount, DataManager.Instance.Get<ConfigModel>().GameConfig.MaxHouseUnits);
        Transform scaleTarget = giveTroopsLabel.gameObject.transform;
        // Killing the running tween and resetting the scale to 1 keeps rapid repeated gifts from
        // growing the label. The new tween scales to 1.3 and back, 0.2 s each way.
        HOTween.Kill(scaleTarget);
        scaleTarget.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        TweenParms parms = new TweenParms();
        parms.Prop("localScale", new Vector3(1.3f, 1.3f, 1.0f));
        parms.Ease(EaseType.EaseInSine);
        parms.Loops(2, LoopType.Yoyo);
        HOTween.To(scaleTarget, 0.2f, parms);
        if (givableTroopsCount <= 0)
        {
          giveTroopsLabel.color = Color.red;
        }
        DataManager.Instance.Get<GameModel>().DisplayMessage(Language.Get("WF_ALERT_POSITIVE_16"), SystemMessageType.Positive);
      }
    }

    private void OnEnable()
    {
      requestButton.OnClick += OnRequestClicked;
    }

    private void OnDisable()
    {
      requestButton.OnClick -= OnRequestClicked;
    }

    private void OnRequestClicked()
    {
      string result = string.Empty;

      // Checks run in order, so a full house fails first even if no request has been sent yet.
      if (DataManager.Instance.Get<UnitModel>().HouseTroops.Count >= maxTroops)
      {
        DataManager.Instance.Get<GameModel>().DisplayMessage(Language.Get("WF_ALERT_NEGATIVE_37"), SystemMessageType.Negative);
        result = "Fail";
      }
      else if (!hasRequestedTroops)
      {
        SendTroopsRequestCommand cmd = new SendTroopsRequestCommand();
        cmd.Completed += OnSendTroopsRequestCompleted;
        cmd.Execute();
        // The flag is set when the command is sent, not on its reply, and is never cleared. A
        // second click therefore fails even before the server answers.
        hasRequestedTroops = true;
        result = "Success";
      }
      else
      {
        DataManager.Instance.Get<GameModel>().DisplayMessage(Language.Get("WF_ALERT_NEGATIVE_38"), SystemMessageType.Negative);
        result = "Fail";
      }

      // Every click is logged with the current house troop count and a Success or Fail result.
      AnalyticsManager.i.LogSendTroopRequest(AnalyticsManagerEvents.HOUSE_Send_Request, DataManager.Instance.Get<UnitModel>().HouseTroops.Count, result);
    }

    private void OnSendTroopsRequestCompleted(object sender, EventArgs e)
    {
      DataManager.Instance.Get<GameModel>().DisplayMessage(Language.Get("WF_ALERT_POSITIVE_14"), SystemMessageType.Positive);
      // Rows are cleared before the refetch so the list is rebuilt rather than appended to.
      CleanContent();
      GetTroopsRequestsCommand cmd = new GetTroopsRequestsCommand();
      cmd.Completed += OnGetTroopsRequestsCompleted;
      cmd.Execute();
    }

    private void CleanContent()
    {
      tk2dUIScrollableArea area = GetComponent<tk2dUIScrollableArea>();
      area.ContentLength = 200.0f;
      foreach (Transform t in content)
      {
        Destroy(t.gameObject);
      }
    }
  }
}
