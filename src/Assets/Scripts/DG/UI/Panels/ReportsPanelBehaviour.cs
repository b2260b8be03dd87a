/*
 * Shows a tabbed reports list with three tabs: battle reports from the user model, plus likes and
 * house gifts fetched from the server the first time their tab is opened. Each tab click clears
 * the scroll content, restyles the tab buttons, then builds one row per entry from a template.
 * Rows stack downward, and the scroll area's content length grows with each row. init must run
 * first: it loads the battle list, sends a reports-viewed command and draws the battles. The like
 * and troop lists are cached after their first fetch, so later tab switches reuse them without a
 * new request.
 */
using Zenrorel.Core;
using DG.Core;
using DG.DataStructures;
using DG.Model;
using tk2dUI;
using UnityEngine;
using DG.UI.Panels.Components;
using DG.Utils;
using System.Collections.Generic;
using DG.Commands.Net;
using Zenrorel.Commands;
using Zenrorel.Net;
using Zenrorel.IO;

namespace DG.UI.Panels
{
  public class ReportsPanelBehaviour : DGBehaviour
  {
    /// <summary>
    /// Like and troop rows use this layout: row i sits at y = 210 - i * 80, so row 0 is at 210 and
    /// row 3 at -30, with x and z fixed.
    /// </summary>
    private const int panelItemXOffset = -440;
    private const int panelItemYOffset = 210;
    private const int panelItemYSpacing = 80;
    private const int panelItemZOffset = -25;

    public ReportsPanelItemBehaviour reportItem;
    public ReportsLikeAndTroopPanelItemBehaviour likeAndTroopItem;
    public Transform content;
    public tk2dTextMesh InfoLabel;
    public tk2dUIItem battlesButton;
    public tk2dUIItem likesButton;
    public tk2dUIItem troopsButton;

    private UserModel userModel;
    /// <summary>
    /// For likes and troops, null means not yet fetched, and that is what makes the tab handlers
    /// send a request.
    /// </summary>
    private List<BattleResult> battles;
    private List<HouseGift> troops;
    private List<UserLike> likes;

    /// <summary>
    /// Handlers are added on enable and removed on disable in matching pairs, so re-enabling the
    /// panel does not add a second subscription.
    /// </summary>
    private void OnEnable()
    {
      battlesButton.OnClick += OnShowBattles;
      likesButton.OnClick += OnShowLikes;
      troopsButton.OnClick += OnShowTroops;
    }

    private void OnDisable()
    {
      battlesButton.OnClick -= OnShowBattles;
      likesButton.OnClick -= OnShowLikes;
      troopsButton.OnClick -= OnShowTroops;
    }

    /// <summary>
    /// Sets the scroll length to 200 and destroys every row under content. Unity's Destroy is
    /// deferred to the end of the frame, so old rows still exist while the next Show method adds
    /// new ones.
    /// </summary>
    private void CleanContent()
    {
      tk2dUIScrollableArea area = GetComponent<tk2dUIScrollableArea>();
      area.ContentLength = 200.0f;
      foreach (Transform t in content)
      {
        Destroy(t.gameObject);
      }
    }

    /// <summary>
    /// Greys all three tabs (201/255, about 0.79 per channel) and sets their z to -30. It then sets
    /// the chosen tab to z -55 and white, so that tab differs in both depth and color. Each tab
    /// needs a child named ButtonGraphic with a sliced sprite.
    /// </summary>
    private void ActivateTab(tk2dUIItem button)
    {
      Color colorDisable = new Color(201 / 255.0f, 201 / 255.0f, 201 / 255.0f);
      battlesButton.gameObject.transform.localPosition = new Vector3(battlesButton.gameObject.transform.localPosition.x,
                                                                     battlesButton.gameObject.transform.localPosition.y, -30);
      battlesButton.gameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSlicedSprite>().color = colorDisable;
      likesButton.gameObject.transform.localPosition = new Vector3(likesButton.gameObject.transform.localPosition.x, 
                                                                   likesButton.gameObject.transform.localPosition.y, -30);
      likesButton.gameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSlicedSprite>().color = colorDisable;
      troopsButton.gameObject.transform.localPosition = new Vector3(troopsButton.gameObject.transform.localPosition.x,
                                                                    troopsButton.gameObject.transform.localPosition.y, -30);
      troopsButton.gameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSlicedSprite>().color = colorDisable;
      button.gameObject.transform.localPosition = new Vector3(button.gameObject.transform.localPosition.x, button.gameObject.transform.localPosition.y, -55);
      button.gameObject.transform.Find("ButtonGraphic").GetComponent<tk2dSlicedSprite>().color = Color.white;
    }

    private void OnShowTroops()
    {
      CleanContent();
      ActivateTab(troopsButton);
      // The first visit requests the gifts and draws in the success callback; later visits draw
      // straight from the cached list.
      if (troops == null)
      {
        GetHouseGiftsCommand command = new GetHouseGiftsCommand(OnGetHouseGiftSuccess, null);
        command.Execute();
      }
      else
      {
        ShowTroops();
      }
    }

    private void OnGetHouseGiftSuccess(CommandResponse response)
    {
      // The reply's raw data is deserialized and copied into a new list, which becomes the cache
      // for later visits to this tab.
      HouseGifts list = StringSerializationAPI.Deserialize<HouseGifts>(response.OriginalData);
      troops = new List<HouseGift>(list.Gifts);
      ShowTroops();
    }

    private void ShowTroops()
    {
      // The info label shows a localized empty-list message only when there is nothing to list;
      // otherwise it is hidden.
      if (troops != null && troops.Count > 0)
      {
        InfoLabel.gameObject.SetActive(false);
      }
      else
      {
        InfoLabel.text = Language.Get("WF_PANEL_CONTENT_108");
        // maxChars is raised to the text length so the whole localized string fits in the text
        // mesh.
        InfoLabel.maxChars = InfoLabel.text.Length;
        InfoLabel.gameObject.SetActive(true);
      }
      // Length restarts at 0 and grows by 86 per row, a little more than the 80 spacing; three
      // rows give 258.
      gameObject.GetComponent<tk2dUIScrollableArea>().ContentLength = 0.0f;
      int tot = troops.Count;
      for (int i = 0; i < tot; i++)
      {
        GameObject instance = GameObject.Instantiate(likeAndTroopItem.gameObject);
        instance.transform.parent = content.transform;
        instance.transform.localPosition = new Vector3(panelItemXOffset, panelItemYOffset - i * panelItemYSpacing, panelItemZOffset);
        // The second argument is true for even indices (0, 2, 4, ...).
        instance.GetComponent<ReportsLikeAndTroopPanelItemBehaviour>().Init(troops[i], i % 2 == 0);
        GetComponent<tk2dUIScrollableArea>().ContentLength += 86.0f;
      }
      // This is applied again after adding rows so the new instances join PopupLayer with the rest
      // of the panel.
      Utils.Utils.ChangeLayersRecursively(transform, "PopupLayer");
    }

    private void OnShowLikes()
    {
      CleanContent();
      ActivateTab(likesButton);
      if (likes == null)
      {
        GetUserLikesCommand command = new GetUserLikesCommand(OnGetLikesSuccess, null);
        command.Execute();
      }
      else
      {
        ShowLikes();
      }
    }

    private void ShowLikes()
    {
      if (likes != null && likes.Count > 0)
      {
        InfoLabel.gameObject.SetActive(false);
      }
      else
      {
        InfoLabel.text = Language.Get("WF_PANEL_CONTENT_109");
        InfoLabel.maxChars = InfoLabel.text.Length;
        InfoLabel.gameObject.SetActive(true);
      }
      gameObject.GetComponent<tk2dUIScrollableArea>().ContentLength = 0.0f;
      int tot = likes.Count;
      for (int i = 0; i < tot; i++)
      {
        GameObject instance = GameObject.Instantiate(likeAndTroopItem.gameObject);
        instance.transform.parent = content.transform;
        instance.transform.localPosition = new Vector3(panelItemXOffset, panelItemYOffset - i * panelItemYSpacing, panelItemZOffset);
        instance.GetComponent<ReportsLikeAndTroopPanelItemBehaviour>().Init(likes[i], i % 2 == 0);
        GetComponent<tk2dUIScrollableArea>().ContentLength += 86.0f;
      }
      Utils.Utils.ChangeLayersRecursively(transform, "PopupLayer");
    }

    /// <summary>
    /// Same pattern as the gift reply: deserialize, cache, then draw.
    /// </summary>
    private void OnGetLikesSuccess(CommandResponse response)
    {
      UserLikes list = StringSerializationAPI.Deserialize<UserLikes>(response.OriginalData);
      likes = new List<UserLike>(list.Likes);
      ShowLikes();
    }

    /// <summary>
    /// Battles are never refetched here; this tab redraws the list loaded in init.
    /// </summary>
    private void OnShowBattles()
    {
      CleanContent();
      ActivateTab(battlesButton);
      ShowBattles();
    }

    public void init()
    {
      userModel = DataManager.Instance.Get<UserModel>();
      // battles holds the same list reference as the user model, so ShowBattles works on the
      // model's own report objects.
      battles = userModel.DefenseReports;
      // The viewed command is sent on every init call, before the list is drawn.
      ReportsViewedCommand cmd = new ReportsViewedCommand();
      cmd.Execute();
      ShowBattles();
    }

    private void ShowBattles()
    {
      if (battles != null && battles.Count > 0)
      {
        InfoLabel.gameObject.SetActive(false);
      }
      else
      {
        InfoLabel.text = Language.Get("WF_PANEL_CONTENT_53");
        InfoLabel.gameObject.SetActive(true);
      }
      int position = 0;
      gameObject.GetComponent<tk2dUIScrollableArea>().ContentLength = 0.0f;
      // A null list is treated as empty, so the label shows and no rows are built.
      foreach (BattleResult result in battles ?? new List<BattleResult>())
      {
        // Clears the new flag on each report object. These objects are shared with the user model,
        // so the change is visible outside this panel too.
        result.IsDefenderNew = false;
        GameObject instance = GameObject.Instantiate(reportItem.gameObject);
        instance.transform.parent = content.transform;
        // Battle rows are 205 apart starting at y 100, so position 2 sits at 100 - 410 = -310.
        // Content length grows by the same 205 per row.
        instance.transform.localPosition = new Vector3(-442.0f, 100 - (position * 205), -25.0f);
        instance.GetComponent<ReportsPanelItemBehaviour>().Init(result);
        GetComponent<tk2dUIScrollableArea>().ContentLength += 205;
        position++;
      }
      Utils.Utils.ChangeLayersRecursively(transform, "PopupLayer");
    }

    private void OnDestroy()
    {
    }
  }
}
