/*
 * Runs one unit research button. init takes the research panel and the unit, and Refresh reads the
 * user's current level for that unit to show the mana upgrade price, icon and next level. Refresh
 * then wires the button to raise TroopAdded or to explain why research is unavailable. The info
 * button raises TroopInfo but is disabled while tutorial steps remain. Refresh removes its
 * handlers before adding them, so it can run again without stacking subscriptions.
 */
using Zenrorel.Core;
using UnityEngine;
using DG.Core;
using DG.Model;
using DG.UI.Panels;
using DG.Utils;
using DG.VO;

namespace DG.View.ButtonBehaviour
{
	public class ResearchUnitButtonBehaviour : DGBehaviour
	{
		public delegate void AddTroopHandler(object sender, AddTroopEventArgs args);

		public event AddTroopHandler TroopAdded;
		public event AddTroopHandler TroopInfo; 

		public tk2dTextMesh infoLabel;
		public tk2dTextMesh priceLbl;
		public tk2dUIItem button;
		public tk2dUIItem infoButton;
		public tk2dSprite image;
		public tk2dSprite imageBarLeft;
		public tk2dSprite imageBarRight;
		public tk2dTextMesh levelLabel;
		public tk2dSprite priceIcon;

		public UnitVO unitData { get; set; }

		void OnTroopAdded(UnitVO vo)
		{
			if (TroopAdded!=null)
				TroopAdded(this,new AddTroopEventArgs(vo));
		}

		void OnTroopInfo(UnitVO vo)
		{
			if (TroopInfo!=null)
				TroopInfo(this,new AddTroopEventArgs(vo));
		}

		private ResearchPanelBehaviour panel;
		private UserModel userModel;

		public void init(ResearchPanelBehaviour panel, UnitVO vo)
		{
			userModel = DataManager.Instance.Get<UserModel>();
			this.panel = panel;
			unitData = vo;
			Refresh();
		}

		public void Refresh()
		{
			button.OnClick -= OnAddTroop;
			infoButton.OnClick -= OnTroopInfoClick;
			button.OnClick -= OnTroopNotAvailable;
			// Levels is indexed by the zero-based current level, so this is the cost of moving
			// past the current level.
			int[] upgradeCost = unitData.Levels[userModel.GetUnitLevel(unitData.id)].UpgradeCost;
			if (upgradeCost != null)
			{
				// Only the mana entry is shown; a null cost array displays as 0.
				priceLbl.text = Utils.Utils.FormatPrice(upgradeCost[(int)Resource.Mana]);
			}
			else
			{
				priceLbl.text = 0.ToString();
			}
			var bounds = priceLbl.GetEstimatedMeshBoundsForString(priceLbl.text);
			// Places the icon 20 units left of the price text, assuming the text is centred on the
			// origin: a 60-unit-wide price gives x = -30 - 20 = -50.
			priceIcon.gameObject.transform.localPosition = new Vector3(-(bounds.size.x / 2) - 20, priceIcon.gameObject.transform.localPosition.y, priceIcon.gameObject.transform.localPosition.z);

            tk2dSpriteCollectionData SpriteCollection = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(unitData.IconSC);
            image.SetSprite(SpriteCollection, unitData.IconName);
			// Stored levels start at 0, so the label shows the level plus one.
			levelLabel.text = string.Format(Language.Get("WF_PANEL_CONTENT_59"), (userModel.GetUnitLevel(unitData.id)+ 1));

            int unitRequiredAcademyLevel = unitData.Levels[userModel.GetUnitLevel(unitData.id)].RequieredAcademyLevel;
		    // Maxed when the level reaches the last index: with 5 Levels, level 4 shows the
		    // max-level text.
		    if(userModel.GetUnitLevel(unitData.id) >= unitData.Levels.Length - 1) {
				infoLabel.text = Language.Get("WF_PANEL_CONTENT_102");
				Deactivate();
			}
		    else if( unitRequiredAcademyLevel > panel.researchComponent.buildingBehaviour.StatsComponent.level) {
				infoLabel.text = string.Format(Language.Get("WF_PANEL_CONTENT_3"), unitRequiredAcademyLevel, Language.Get("WF_BUILDING_NAME_8"));
				Deactivate();
			}
			else
			{
				Activate();
			}
			infoButton.OnClick += OnTroopInfoClick;
            if (DataManager.Instance.Get<UserModel>().TutorialSteps.Count > 0)
            {
                infoButton.enabled = false;
            }
		}

		void Deactivate()
		{
			infoLabel.gameObject.SetActive(true);
			button.OnClick += OnTroopNotAvailable;
			image.color = Color.gray;
			imageBarLeft.color = Color.gray;
			imageBarRight.color = Color.gray;
		}

		void OnTroopInfoClick()
		{
			OnTroopInfo(unitData);
		}

		void Activate()
		{
			infoLabel.gameObject.SetActive(false);
			button.OnClick += OnAddTroop;
			image.color = Color.white;
			imageBarLeft.color = Color.white;
			imageBarRight.color = Color.white;
		}

		void OnTroopNotAvailable()
		{
			// Shows whatever Refresh last wrote to infoLabel, either the max-level text or the
			// academy requirement.
			DataManager.Instance.Get<GameModel>().DisplayMessage(infoLabel.text,SystemMessageType.Negative);
		}

		void OnDestroy()
		{
			button.OnClick -= OnAddTroop;
			infoButton.OnClick -= OnTroopInfoClick;
			button.OnClick -= OnTroopNotAvailable;
			TroopAdded = null;
			TroopInfo = null;
		}

		void OnAddTroop()
		{
		    // Raises TroopAdded while the level is inside the Levels array; otherwise it shows the
		    // unavailable message.
		    if (userModel.GetUnitLevel (unitData.id) < unitData.Levels.Length)
		    {
				TroopAdded (this, new AddTroopEventArgs (unitData));
		    }
		    else
		    {
		        OnTroopNotAvailable();
		    }
		}
	}
}
