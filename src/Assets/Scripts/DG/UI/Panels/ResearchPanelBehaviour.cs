/*
 * Drives the unit research popup, laying out one button per bastion troop unit from the game
 * model. When a button raises its events, the button grid is swapped for an info panel or an
 * upgrade panel. Both sub-panels are loaded from Resources in init, parented under infoContent and
 * kept hidden until needed, and a back button restores the grid and title. Research state comes
 * from the ResearchComponent passed to init. While its remaining time is positive, the promotion
 * box shows the unit's current and next level, the time left and the gem cost, and starting a new
 * research is refused.
 */
using DG.Core;
using DG.Gameplay;
using DG.Model;
using DG.Utils;
using DG.View.ButtonBehaviour;
using DG.VO;
using Holoville.HOTween;
using Zenrorel.Core;
using System;
using System.Collections.Generic;
using tk2dUI;
using UnityEngine;

namespace DG.UI.Panels
{
  public class ResearchPanelBehaviour : DGBehaviour
  {
    public Transform trainUnitButtonsAnchor;
    public GameObject trainUnitButtonTemplate;

    public Transform trainContent;
    public Transform infoContent;

    public tk2dUIItem backButton;

    public tk2dSprite fromIcon;
    public tk2dSprite toIcon;
    public tk2dTextMesh fromLabel;
    public tk2dTextMesh toLabel;
    public tk2dTextMesh remainingTimeLabel;
    public Transform promotionBox;

    public GameObject noPromotionLabel;

    public tk2dUIItem hurryButton;
    public tk2dTextMesh hurryGemsLabel;

    public ResearchComponent researchComponent;

    public int x, y;

    private List<ResearchUnitButtonBehaviour> unitsButtons;
    private UnitInfoPanelBehaviour unitInfoPanel;
    private UnitUpgradePanelBehaviour unitUpgradePanel;

    private UserModel userModel;

    public void init(ResearchComponent component)
    {
      userModel = DataManager.Instance.Get<UserModel>();
      researchComponent = component;
      unitsButtons = new List<ResearchUnitButtonBehaviour>();
      // Every unit entry is scanned, but only units in the BastionTroop category get a button.
      IDictionary<int, IItemVO> list = DataManager.Instance.Get<GameModel>().Get<UnitVO>();
      foreach (KeyValuePair<int, IItemVO> pair in list)
      {
        if ((pair.Value as UnitVO).Category == (int)UnitCategory.BastionTroop)
        {
          GameObject instance = GameObject.Instantiate(trainUnitButtonTemplate);
          ResearchUnitButtonBehaviour button = instance.GetComponent<ResearchUnitButtonBehaviour>();
          unitsButtons.Add(button);
          button.init(this, pair.Value as UnitVO);
          button.TroopAdded += OnResearchTroop;
          button.TroopInfo += OnTroopInfo;
          instance.transform.parent = trainUnitButtonsAnchor;
          // Buttons fill a grid of four columns 174 apart and rows 180 apart: order 3 lands at x
          // 597, y 0, and order 5 at x 249, y -180. Orders 0 to 3 take this branch, which places
          // them where the grid formula would.
          if ((pair.Value as UnitVO).order <= 3)
          {
            instance.transform.localPosition = new Vector3(75 + 174 * (pair.Value as UnitVO).order, 0, -10);
          }
          else
          {
            instance.transform.localPosition = new Vector3(75 + 174 * ((pair.Value as UnitVO).order % 4), -180 * ((pair.Value as UnitVO).order / 4), -10);
          }
        }
      }
      // Both sub-panels sit at local zero under infoContent and start hidden; the handlers below
      // switch which one is shown.
      GameObject tempInfo = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Popups/UnitInfoPanel")) as GameObject;
      unitInfoPanel = tempInfo.GetComponent<UnitInfoPanelBehaviour>();
      unitInfoPanel.gameObject.transform.parent = infoContent;
      unitInfoPanel.gameObject.transform.localPosition = Vector3.zero;
      unitInfoPanel.gameObject.SetActive(false);

      GameObject tempUpgrade = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Popups/UnitUpgradePanel")) as GameObject;
      unitUpgradePanel = tempUpgrade.GetComponent<UnitUpgradePanelBehaviour>();
      unitUpgradePanel.UpgradetroopClicked += OnUpgradeTroopClicked;
      unitUpgradePanel.gameObject.transform.parent = infoContent;
      unitUpgradePanel.gameObject.transform.localPosition = Vector3.zero;
      unitUpgradePanel.gameObject.SetActive(false);

      backButton.gameObject.SetActive(false);
      backButton.OnClick += OnBackButtonClick;

      // A research already running when the popup opens is displayed at once.
      if (researchComponent.remainingTime > 0)
      {
        SetResearchInProgress();
      }

      hurryButton.OnClick += OnHurryUpgrade;

      Utils.Utils.ChangeLayersRecursively(transform, "PopupLayer");
    }

    private void OnUpgradeTroopClicked(object sender, AddTroopEventArgs args)
    {
      // The view refreshes and returns to the grid only when the component accepts the start;
      // otherwise the upgrade panel stays open.
      if (researchComponent.CheckStartResearch(args.UnitData))
      {
        SetResearchInProgress();
        OnBackButtonClick();
      }
    }

    private void SetResearchInProgress()
    {
      Refresh();
    }

    private void OnHurryUpgrade()
    {
      researchComponent.HurryUpgrade();
    }

    /// <summary>
    /// Shows the unit under research going from level+1 to level+2, so a stored level of 2 gives
    /// labels with 3 and 4. Time and gem cost both come from remainingTime. Once it reaches zero or
    /// below, the box is swapped for the no-promotion label and every unit button refreshes.
    /// </summary>
    public void Refresh()
    {
      int unitLevel = userModel.GetUnitLevel(researchComponent.currentUnitUpgrade.id);
      noPromotionLabel.SetActive(false);
      fromIcon.SetSprite(researchComponent.currentUnitUpgrade.IconName);
      toIcon.SetSprite(researchComponent.currentUnitUpgrade.IconName);
      fromLabel.text = string.Format(Language.Get("WF_PANEL_CONTENT_59"), unitLevel + 1);
      toLabel.text = string.Format(Language.Get("WF_PANEL_CONTENT_59"), unitLevel + 2);
      promotionBox.gameObject.SetActive(true);
      remainingTimeLabel.text = Utils.Utils.FormatTimeSpan(TimeSpan.FromSeconds(researchComponent.remainingTime));
      hurryGemsLabel.text = Utils.Utils.TimeToGems(researchComponent.remainingTime).ToString();  
      if (researchComponent.remainingTime <= 0)
      {
        UpgradeComplete();
      }
    }

    private void UpgradeComplete()
    {
      noPromotionLabel.SetActive(true);
      promotionBox.gameObject.SetActive(false);
      foreach (ResearchUnitButtonBehaviour button in unitsButtons)
      {
        button.Refresh();
      }
    }

    private void OnResearchTroop(object sender, AddTroopEventArgs args)
    {
      // Only one research may run: while time remains, a negative alert is shown and the upgrade
      // panel does not open.
      if (researchComponent.remainingTime > 0)
      {
        DataManager.Instance.Get<GameModel>().DisplayMessage(Language.Get("WF_ALERT_NEGATIVE_47"), SystemMessageType.Negative);
        return;
      }
      int unitLevel = DataManager.Instance.Get<UserModel>().GetUnitLevel(args.UnitData.id);
      unitUpgradePanel.setData(args.UnitData, unitLevel);
      unitUpgradePanel.gameObject.SetActive(true);
      unitInfoPanel.gameObject.SetActive(false);
      trainContent.gameObject.SetActive(false);
      backButton.gameObject.SetActive(true);
      // The title uses level+2, matching the to-level shown in Refresh.
      PopupManager.Instance.setTitle(string.Format(Language.Get("WF_PANEL_TITLE_13"), args.UnitData.LocalizedName(), unitLevel + 2).ToUpper());
    }

    private void OnBackButtonClick()
    {
      // Hides both sub-panels whichever one was open, then restores the grid and the default
      // title.
      backButton.gameObject.SetActive(false);
      unitInfoPanel.gameObject.SetActive(false);
      unitUpgradePanel.gameObject.SetActive(false);
      trainContent.gameObject.SetActive(true);
      PopupManager.Instance.setTitle(Language.Get("WF_PANEL_CONTENT_98").ToUpper());
    }

    private void OnTroopInfo(object sender, AddTroopEventArgs args)
    {
      unitInfoPanel.setData(args.UnitData, userModel.GetUnitLevel(args.UnitData.id));
      unitInfoPanel.gameObject.SetActive(true);
      trainContent.gameObject.SetActive(false);
      backButton.gameObject.SetActive(true);
      PopupManager.Instance.setTitle(args.UnitData.LocalizedName().ToUpper());
    }

    private void OnDestroy()
    {
      hurryButton.OnClick -= OnHurryUpgrade;
    }
  }
}
