/*
 * When the battle menu state is entered, map gesture handling is turned off, the HUD camera is
 * shifted sideways by the configured menu spacing, and each battle menu entry in the game model is
 * wired to its scene button, which is tagged with that entry's id. A click either sets up a fresh
 * PVE battle on the entry's map and raises the menu-click event, or, when the user has no
 * offensive units, closes the menu and shows a popup. OnExit unhooks the handler from the buttons
 * kept in the list, so OnEnter must have filled that list first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Core;
using DG.Model;
using DG.VO;
using DG.Gameplay;
using DG.Gameplay.Items.Units;
using DG.UI;
using DG.DataStructures;
using DG.Commands.Net;
using Zenrorel.Core;


namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("DungeonPark/GameState")]
	[Tooltip("Init the attack game state.")]
	public class BattleMenuState : FsmStateAction
	{
		List<tk2dUIItem> battleMenuPVEItemButtons;

		public BattleMenuState()
		{
			
		}

		public override void OnEnter()
		{
			// Disable map gestures events
			DungeonGame.Instance.mapGestures.HandleEvents = false;
			
			ResetCameraAndButtonsPosition();
			
			// PVE
			IDictionary<int, IItemVO> battleMenuVOs = Singleton<DataManager>.Instance.Get<GameModel>().Get<BattleMenuVO>();
			battleMenuPVEItemButtons = new List<tk2dUIItem>(battleMenuVOs.Count);
			foreach (KeyValuePair<int, IItemVO> kvp in battleMenuVOs)
			{
				BattleMenuVO battleMenuVO = (BattleMenuVO)kvp.Value;
				// Each entry needs a scene object named "BattleItemButton" followed by its id; if
				// none is found, GameObject.Find returns null and the GetComponent call throws.
				tk2dUIItem button = GameObject.Find("BattleItemButton" + battleMenuVO.id).GetComponent<tk2dUIItem>();
				// The shared click handler reads this id back to learn which entry was clicked.
				button.GetComponent<DGBehaviour>().objectId = battleMenuVO.id;
                button.OnClickUIItem += BattleMenuPVEButtonOnClick;
				battleMenuPVEItemButtons.Add(button);
			}
			
			// Finish is called at once, but the click handlers stay subscribed until OnExit.
			Finish();
		}
		
		private void ResetCameraAndButtonsPosition()
		{
			DungeonGame.HUDCamera.transform.position = Singleton<DataManager>.Instance.Get<ConfigModel>().AppConfig.hudCameraPosition + new Vector3(Singleton<DataManager>.Instance.Get<ConfigModel>().AppConfig.menuSpacing, 0, 0);
		}

		private void BattleMenuPVEButtonOnClick(tk2dUIItem uiItem)
		{
			bool hasOffensiveUnits = Singleton<DataManager>.Instance.Get<BattleModel>().HasOffensiveUnits(Singleton<DataManager>.Instance.Get<UserModel>().UserId);
			if (hasOffensiveUnits == true)
			{	
				int battleMenuVOId = uiItem.GetComponent<DGBehaviour>().objectId;
				BattleMenuVO battleMenuVO = Singleton<DataManager>.Instance.Get<GameModel>().Get<BattleMenuVO>(battleMenuVOId);
				
				// The model is reset before Type and MapId are written, so no values from an
				// earlier battle remain.
				Singleton<DataManager>.Instance.Get<BattleModel>().ResetModel();
				
				Singleton<DataManager>.Instance.Get<BattleModel>().Type = BattleModel.BattleType.PVE;
				Singleton<DataManager>.Instance.Get<BattleModel>().MapId = battleMenuVO.MapId;
				
				DungeonGame.FSM.SendEvent("OnBattleMenuButtonClicked");
			}
			else
			{
				DungeonGame.FSM.SendEvent("OnBattleMenuCloseButtonClicked");
				Singleton<PopupManager>.Instance.ShowPopup("LightPopup", PopupManager.PopupButton.Ok, "Units required", null, new Color());
			}
		}

		public override void OnExit()
		{
			for ( int i= 0, count = battleMenuPVEItemButtons.Count; i < count; i++)
			{
				battleMenuPVEItemButtons[i].OnClickUIItem -= BattleMenuPVEButtonOnClick;
			}
		}


	}
}
