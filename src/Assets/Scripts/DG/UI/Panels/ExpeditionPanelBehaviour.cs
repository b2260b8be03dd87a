/*
 * Drives the hatchery's expedition popup, which switches between a list of expedition buttons and
 * a details view for one expedition. init must run first: it stores the HatcheryComponent that
 * later calls read, builds one button per entry in its expeditionList, and adds a hidden unit info
 * panel. Selecting an expedition opens details only while the hatchery's remainingTime is zero or
 * less. Starting an expedition asks the component to validate it, then refreshes the timer box and
 * returns to the list. Refresh shows the remaining time and the gem cost to hurry, or the "no"
 * label once the time has run out.
 */
using DG.Core;
using DG.Gameplay;
using DG.Model;
using DG.View.ButtonBehaviour;
using DG.VO;
using UnityEngine;
using System.Collections.Generic;
using DG.UI.Panels.Components;
using DG.Utils;
using System;

namespace DG.UI.Panels
{
	public class ExpeditionPanelBehaviour : DGBehaviour
	{
		public GameObject expeditionListContent;
		public GameObject expeditionDetailsContent;
		public Transform infoContent;
		public Transform content;
		public tk2dUIItem backButton;
		public tk2dTextMesh remainingTimeLabel;
		public Transform box;
		public GameObject noLabel;
		public tk2dUIItem hurryButton;
		public tk2dTextMesh hurryGemsLabel;
		public ExpeditionButtonBehaviour buttonPrefab;

		public tk2dSprite priceIcon;
		public tk2dTextMesh priceLabel;
		public tk2dTextMesh timerLabel;
		public SpriteRenderer iconSprite;

		public Transform unitContent;
		public tk2dUIItem startExpeditionButton;
        public DragonButtonBehaviour dragonButtonPrefab;

	    public HatcheryComponent hatcheryComponent;

		public int x;
		public int y;

		private UserModel userModel;
		private UnitInfoPanelBehaviour unitInfoPanel;
		private UnitUpgradePanelBehaviour unitUpgradePanel;
		
		private ExpeditionVO selectedExpedition;

		public void init (HatcheryComponent component)
		{
			userModel = DataManager.Instance.Get<UserModel> ();
		
			hatcheryComponent = component;

			hurryButton.OnClick +=OnHurry;

			//init expeditions lists buttons
			int i = 0;
			// Buttons are laid out 250 units apart along x, in the dictionary's enumeration order.
			foreach (KeyValuePair<int, IItemVO> pair in component.expeditionList) {
				GameObject go = Instantiate(buttonPrefab.gameObject);
				ExpeditionButtonBehaviour button = go.GetComponent<ExpeditionButtonBehaviour>();
				button.init((ExpeditionVO) pair.Value,  component.buildingBehaviour.StatsComponent.level);
				button.ExpeditionSelected += OnExpeditionSelected;
				go.transform.parent = content;
				go.transform.localPosition = new Vector3(250 * i,0,-10f);
				i++;
			}

			
			//init unit info panel
			GameObject infoPanelObject = (GameObject) Instantiate(Resources.Load("Prefabs/Popups/UnitInfoPanel"));
			unitInfoPanel = infoPanelObject.GetComponent<UnitInfoPanelBehaviour>();
			unitInfoPanel.gameObject.transform.parent = infoContent;
			unitInfoPanel.gameObject.transform.localPosition = Vector3.zero;
			unitInfoPanel.gameObject.SetActive(false);

			//other stuffs
			backButton.gameObject.SetActive(false);
			backButton.OnClick += OnBackButtonClick;
			expeditionListContent.SetActive(true);
			expeditionDetailsContent.SetActive(false);

			startExpeditionButton.OnClick += OnStartExpedition;

			// Moves the newly created children onto PopupLayer along with the rest of the popup.
			Utils.Utils.ChangeLayersRecursively(transform, "PopupLayer");
		}

		void OnStartExpedition()
		{
		    // Refresh and the return to the list happen only when CheckStartExpedition accepts the
		    // selection.
		    if (hatcheryComponent.CheckStartExpedition(selectedExpedition))
		    {
                SetExpeditionInProgress();
                OnBackButtonClick();
            }
		}

		public void Refresh()
		{
			noLabel.SetActive(false);
			box.gameObject.SetActive(true);
			remainingTimeLabel.text = Utils.Utils.FormatTimeSpan(TimeSpan.FromSeconds(hatcheryComponent.remainingTime));
			hurryGemsLabel.text = Utils.Utils.TimeToGems(hatcheryComponent.remainingTime).ToString();

			// At zero or less, the timer box is replaced by noLabel.
			if(hatcheryComponent.remainingTime <= 0)
			{
				UpgradeComplete();
			}
		}

		void UpgradeComplete()
		{
			noLabel.SetActive(true);
			box.gameObject.SetActive(false);
		}

		void SetExpeditionInProgress()
		{
			Refresh();
		}

		private void OnExpeditionSelected(object sender, ExpeditionSelectedEventArgs args)
		{
			// While the hatchery is still counting down, a negative message is shown and the
			// details view stays closed.
			if(hatcheryComponent.remainingTime > 0)
			{
				DataManager.Instance.Get<GameModel>().DisplayMessage(Language.Get("WF_ALERT_NEGATIVE_50"), SystemMessageType.Negative);
			}
			else
			{
				backButton.gameObject.SetActive(true);
				expeditionListContent.SetActive(false);
				expeditionDetailsContent.SetActive(true);

				SetExpeditionData(args.vo);
			}
		}

		private void SetExpeditionData (ExpeditionVO vo)
		{
			selectedExpedition = vo;

			//get button sprite from costs
			for (int i = 0; i < vo.Cost.Length; i++)
			{
				if (vo.Cost[i] > 0)
				{
					priceIcon.SetSprite(DataManager.Instance.Get<ConfigModel>().AppConfig.resourceIcons[i].spriteId);
					priceLabel.text = vo.Cost[i].ToPrice();
				}
			}

			timerLabel.text = Utils.Utils.FormatTimeSpan(TimeSpan.FromSeconds(vo.Time));

			iconSprite.sprite = Resources.Load<Sprite>("Textures/expedition_" + vo.id + "_large");

			//update unit display
			foreach (Transform child in unitContent)
			{
				Destroy(child.gameObject);
			}

			int j = 0;
			foreach (var reward in vo.Rewards)
			{
				var go = Instantiate(dragonButtonPrefab.gameObject);
				var dragon = go.GetComponent<DragonButtonBehaviour>();
			    var unit = DataManager.Instance.Get<GameModel>().Get<UnitVO>(reward.UnitId);
			    // eggColor holds 0 to 255 channel values, scaled here to Unity's 0 to 1 range. For
			    // example, 255 becomes 1.0.
			    dragon.egg.color = new Color(unit.eggColor[0]/255f, unit.eggColor[1]/255f, unit.eggColor[2]/255f);
                go.transform.parent = unitContent;
                // Reward eggs are spaced 160 units apart along x.
                go.transform.localPosition = new Vector3(160 * j, 0, -10f);
			    j++;
			}

			Utils.Utils.ChangeLayersRecursively(transform, "PopupLayer");
		}

		private void OnBackButtonClick()
		{
			backButton.gameObject.SetActive(false);
			expeditionListContent.SetActive(true);
			expeditionDetailsContent.SetActive(false);

			// Puts back the popup title that belongs to the list view.
			PopupManager.Instance.setTitle(Language.Get("WF_PANEL_CONTENT_114").ToUpper());
		}
		
		
		private void OnDestroy()
		{
			
			hurryButton.OnClick -= OnHurry;
			startExpeditionButton.OnClick -= OnStartExpedition;

		}

		private void OnHurry()
		{
			hatcheryComponent.Hurry();	
		}
	}
}
