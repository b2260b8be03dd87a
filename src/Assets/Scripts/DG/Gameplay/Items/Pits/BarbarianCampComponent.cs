/*
 * Shows a level-tagged name label and the shared challenge button while a barbarian camp is
 * selected, and starts an auto-attack battle against it. Init must run first: it caches the data
 * models, finds the scene's menu button and info label, and creates a hidden name label. Enable
 * and Disable toggle the label and the button and add or remove the click handler. A click opens a
 * popup, and the popup's own click fills BattleModel and fires the FSM battle event.
 */
using DG.Core;
using DG.UI;
using DG.Model;
using DG.Utils;
using DG.VO;


using Zenrorel.Core;

using UnityEngine;

namespace DG.Gameplay.Items.Pits
{
	public class BarbarianCampComponent : DGBehaviour
	{
		// ///////////////////////////////////
		// PUBLIC
		// ///////////////////////////////////
		public Transform LabelPosition;
		public BarbarianCampBehaviour behaviour { get; set;}
		
		// ///////////////////////////////////
		// PRIVATE
		// ///////////////////////////////////
		private BuildingMainComponent mainComponent;
		private tk2dUIItem attackButton;
		private tk2dTextMesh buildingLabel;
		private tk2dTextMesh infoLabel;
		
		private UserModel userModel;
		private UnitModel unitModel;
		private GameModel gameModel;
		private MapModel mapModel;

		private int[] reward;
		private int level;

		/// <summary>
		/// Looks up scene objects by name, so objects named BuildingMenu and InfoLabel must exist
		/// when this runs.
		/// </summary>
		public void Init(int[] reward, int level) {
			this.reward = reward;
			this.level = level;

			userModel = DataManager.Instance.Get<UserModel>();
			unitModel = DataManager.Instance.Get<UnitModel>();
			gameModel = DataManager.Instance.Get<GameModel>();
			mapModel = DataManager.Instance.Get<MapModel>();
			mainComponent = gameObject.GetComponent<BuildingMainComponent>();
			behaviour = gameObject.GetComponent<BarbarianCampBehaviour>();
			attackButton = GameObject.Find("BuildingMenu").GetComponent<BuildingMenu>().challengeButton;
			infoLabel = GameObject.Find("InfoLabel").GetComponent<tk2dTextMesh>();

			// The label starts empty and hidden; when LabelPosition is unset it is left
			// unparented.
			buildingLabel = ((GameObject)Instantiate(Resources.Load("Prefabs/UI/Label/BuildingNameLabel"))).GetComponent<tk2dTextMesh>();
			buildingLabel.text = string.Empty;
			buildingLabel.gameObject.SetActive(false);
			if(LabelPosition)
			{
				buildingLabel.transform.parent = LabelPosition;
				buildingLabel.transform.localPosition = new Vector3(0, 0, -10);
			}
		}

		public void Enable(){
			SoundManager.i.PlaySound(SoundManager.i.sfx_select_barbarian);
			string buildingText = Language.Get("WF_PIT_NAME_17") + "\n(" + Language.Get("WF_STAT_NAME_1") + " " + level + ")";
			string infoText = Language.Get("WF_PIT_NAME_17") + " (" + Language.Get("WF_STAT_NAME_1") + " " + level + ")";
			buildingLabel.text = buildingText;
			infoLabel.text = infoText;
			buildingLabel.gameObject.SetActive(true);
			attackButton.gameObject.SetActive(true);
			// Disable removes this same handler from the shared menu button.
			attackButton.OnClick += OnAttackClicked;
		}
		public void Disable(){
			buildingLabel.gameObject.SetActive(false);
			attackButton.gameObject.SetActive(false);
			attackButton.OnClick -= OnAttackClicked;
		}

		private void OnAttackClicked() {
			GameObject content = (GameObject) Instantiate(Resources.Load("Prefabs/Popups/BarbarianInfo"));
			content.GetComponent<BarbarianContentBehaviour>().OnClick += OnStartAttack;
			PopupManager.Instance.ShowPopup("LightPopup", PopupManager.PopupButton.Close,  Language.Get("WF_POPUP_TITLE_21"), content);
		}
		
		private void OnStartAttack()
		{
			BattleModel battleModel = DataManager.Instance.Get<BattleModel>();
			battleModel.Type = BattleModel.BattleType.AutoAttack;
			// The target node comes from the camp's MapPositionComponent, so BattleModel holds
			// these coordinates before the FSM event is sent.
			battleModel.BarbarianCoords = behaviour.MapPositionComponent.NodeCoords;
			DungeonGame.FSM.SendEvent("OnBattleMenuButtonClicked");
		}
	}
}
