/*
 * Drives one unit button in a troop production panel. init looks up the player's level for the
 * unit to show its food cost and housing space, and loads its icon. It then locks or unlocks the
 * button by comparing the unit's required bastion level with the level of the panel's building.
 * Unlocked buttons raise TroopAdded when clicked and show how many of that unit stand on the
 * building's main block. Locked buttons turn gray and show the requirement as a message, and the
 * info button raises TroopInfo.
 */
using System.Collections.Generic;

namespace DG.View.ButtonBehaviour
{
	using UnityEngine;
	using DG.Core;
	using DG.VO;
	using DG.Gameplay;
	using DG.UI.Panels;
	using Utils;
	using Zenrorel;
	using Model;

	public class TrainUnitButtonBehaviour : DGBehaviour
	{

		#region components
		public tk2dTextMesh amountLbl;
		public tk2dTextMesh infoLabel;
		public tk2dTextMesh priceLbl;
		public tk2dTextMesh sizeLbl;
		public tk2dUIItem button;
		public tk2dUIItem infoButton;
		public tk2dSprite image;
		public tk2dSprite imageBarLeft;
		public tk2dSprite imageBarRight;
		#endregion
		
		#region local vars
		private BastionProduceTroopsPanelBehaviour panel;
		#endregion
		
		#region properties
		public UnitVO unitData {
			get;
			set;
		}
		#endregion 
		
		#region delegates
		/// <summary>
		/// Handlers receive this button as sender and the unit's data inside AddTroopEventArgs.
		/// </summary>
		public delegate void AddTroopHandler(object sender, AddTroopEventArgs args);
		#endregion 
		
		#region events 
		public event AddTroopHandler TroopAdded;
		public event AddTroopHandler TroopInfo;
		#endregion 
		
		#region functions
		private void OnTroopAdded(UnitVO vo) {
			if(TroopAdded != null)
			{
				TroopAdded(this, new AddTroopEventArgs(vo));
			}
		}

		private void OnTroopInfo(UnitVO vo) {
			if(TroopInfo != null)
			{
				TroopInfo(this, new AddTroopEventArgs(vo));
			}
		}
		
		/// <summary>
		/// panel must have a trainComponent with a building behaviour, and the user's unit level
		/// must be a valid index into unitData.Levels.
		/// </summary>
		public void init(BastionProduceTroopsPanelBehaviour panel, UnitVO vo) {
			int level = Zenrorel.Core.Singleton<DataManager>.Instance.Get<UserModel>().GetUnitLevel(vo.id);
			this.panel = panel;
			unitData = vo;
			priceLbl.text = string.Empty + unitData.Levels[level].Cost[(int)Resource.Food];
			sizeLbl.text = string.Empty + unitData.HousingSpace;
			
			var collection = tk2dSystem.LoadResourceByName <tk2dSpriteCollectionData>(unitData.IconSC);
			image.SetSprite(collection, unitData.IconName);

			int bastionLevel = panel.trainComponent.buildingBehaviour.StatsComponent.level;
			if (vo.RequieredBastionLevel > bastionLevel)
			{
				Deactivate();
			}
			else
			{
				Activate();
			}

			infoButton.OnClick += OnTroopInfoClick;
			// While any tutorial steps remain, the info button is disabled.
			if (Zenrorel.Core.Singleton<DataManager>.Instance.Get<UserModel>().TutorialSteps.Count > 0) infoButton.enabled = false;
		}

		private void OnTroopInfoClick()
		{
			OnTroopInfo(unitData);
		}
		
		/// <summary>
		/// Activate and Deactivate each attach a different handler to the main button, and
		/// OnDestroy removes both.
		/// </summary>
		void Activate()
		{
			infoLabel.gameObject.SetActive(false);
			this.button.OnClick += OnAddTroop;

			CalculateTroops();
		}
		
		void Deactivate()
		{
			this.button.OnClick += OnTroopNotAvailable;
			amountLbl.gameObject.SetActive(false);
			infoLabel.text = string.Format(Language.Get("WF_PANEL_CONTENT_3"),unitData.RequieredBastionLevel ,panel.trainComponent.buildingBehaviour.BuildingData.LocalizedName());
			image.color = Color.gray;
			imageBarLeft.color = Color.gray;
			imageBarRight.color = Color.gray;
		}

		void OnTroopNotAvailable () {
			Zenrorel.Core.Singleton<DataManager>.Instance.Get<GameModel>().DisplayMessage(infoLabel.text, SystemMessageType.Negative);
		}

		/// <summary>
		/// Public so the panel can recount. Counts units on the building's main block whose id
		/// matches this unit, so three matching units show "x3".
		/// </summary>
		public void CalculateTroops() 
		{
			int numberAmount = 0;
			
			var block = Zenrorel.Core.Singleton<DataManager>.Instance.Get<MapModel>().GetMainBlock(panel.trainComponent.buildingBehaviour.MapPositionComponent.NodeCoords.X, panel.trainComponent.buildingBehaviour.MapPositionComponent.NodeCoords.Y);
			List<UnitBehaviour> armyOnCastle = block.GetAllUnitsOfSpawnBlock( block);
			
			foreach (UnitBehaviour unit in armyOnCastle)
			{
				if(unit.UnitData.id == unitData.id) 
				{
					numberAmount ++;
				}
			}

			amountLbl.text = "x" + numberAmount;
		}
		
		void OnDestroy()
		{
			this.button.OnClick -= OnAddTroop;
			infoButton.OnClick -= OnTroopInfoClick;


			this.button.OnClick -= OnTroopNotAvailable;

			// Clearing the events drops every outside subscriber.
			TroopAdded = null;
			TroopInfo = null;
		}

		private void OnAddTroop() {
				TroopAdded(this, new AddTroopEventArgs(unitData));
		}
		#endregion
	}
}
