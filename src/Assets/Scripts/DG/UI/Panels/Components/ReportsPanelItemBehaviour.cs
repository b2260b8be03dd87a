/*
 * Fills one defense report row from a BattleResult: attacker name, house and trophies, time since
 * the battle, resources looted from the defender, and one icon per attacker unit type that was
 * spawned, with its dead/spawned count. When the result has an attacker id, the row offers a visit
 * button and, if a replay exists, a replay button; both reset the shared BattleModel and send the
 * battle menu event to the game state machine. An info line sums deaths and spawns across all unit
 * types.
 */
using System;
using UnityEngine;
using Zenrorel.Core;
using DG.Core;
using DG.VO;
using DG.Model;
using DG.DataStructures;
using DG.Utils;
using DG.Gameplay;
using DG.Stats;

namespace DG.UI.Panels.Components
{
	public class ReportsPanelItemBehaviour : DGBehaviour
	{
		public UnitInfoIconBehaviour unitIcon;

		public Transform content;

		public tk2dTextMesh nameLabel;
		public tk2dTextMesh timeLabel;
		public tk2dTextMesh attackerTrophyLabel;
		public tk2dTextMesh goldLabel;
		public tk2dTextMesh foodLabel;
		public tk2dTextMesh manaLabel;
		public tk2dTextMesh defenseTrophyLabel;
		public tk2dTextMesh infoLabel;

		public GameObject victory;
		public GameObject defeat;
		public tk2dSprite houseIcon;

		public Transform		rewardsAnchor;
		public GameObject[] rewards;

		public tk2dUIItem visitButton;
		public tk2dUIItem replayButton;

		/// <summary>
		/// Both ids are set only when the result names an attacker, which is also the only case
		/// where click handlers are attached.
		/// </summary>
		private string attackerId;
		private string battleId;

		public void init()
		{
		}

		private void OnReplayClicked()
		{

			// ResetModel runs first so nothing from a previous battle remains; then the attacker's
			// id becomes the map, the battle id is stored on BattleResult and the type is Replay.
			DataManager.Instance.Get<BattleModel>().ResetModel();
			DataManager.Instance.Get<BattleModel>().MapId 					= this.attackerId;
			DataManager.Instance.Get<BattleModel>().BattleResult.BattleId 	= this.battleId;
			DataManager.Instance.Get<BattleModel>().Type 					= BattleModel.BattleType.Replay;
			DataManager.Instance.Get<BattleModel>().AttackerHasUnits 		= DataManager.Instance.Get<BattleModel>().HasOffensiveUnits(DataManager.Instance.Get<UserModel>().UserId);

			Singleton<PopupManager>.Instance.Close();

			DungeonGame.FSM.SendEvent(BattleState.OnBattleMenuButtonClicked);
		}

		private void OnVisitClicked()
		{
			AnalyticsManager.i.LogVisitFriend(attackerId, "Reports");

			DataManager.Instance.Get<BattleModel>().ResetModel();
			DataManager.Instance.Get<BattleModel>().Type =  BattleModel.BattleType.Visit;
			DataManager.Instance.Get<BattleModel>().MapId 			= this.attackerId;
			DataManager.Instance.Get<BattleModel>().AttackerHasUnits     = DataManager.Instance.Get<BattleModel>().HasOffensiveUnits(DataManager.Instance.Get<UserModel>().UserId);

			Singleton<PopupManager>.Instance.Close();
			DungeonGame.FSM.SendEvent(BattleState.OnBattleMenuButtonClicked);
		}

		public void Init(BattleResult battleResult)
		{
			// A null or empty attacker id leaves no one to visit or replay, so both buttons are
			// hidden and no handlers are added.
			if(battleResult.AttackerId == null || battleResult.AttackerId == string.Empty)
			{
				this.visitButton.gameObject.SetActive(false);
				this.replayButton.gameObject.SetActive(false);

			}
			else
			{
				Debug.LogWarning(this+" init: "+battleResult.BattleId);

				this.battleId = battleResult.BattleId;
				this.attackerId = battleResult.AttackerId;

				if (battleResult.HasReplay)
				{
					this.replayButton.gameObject.SetActive(true);
				}
				else
				{
					// Without a replay the visit button is moved to x 760 within its parent,
					// keeping its other coordinates.
					this.replayButton.gameObject.SetActive(false);
					Vector3 temp = this.visitButton.transform.localPosition;
					temp.x = 760f;
					this.visitButton.transform.localPosition = temp;
				}

				if (battleResult.HasReplay)
				{
					this.replayButton.OnClick += OnReplayClicked;
				}

				this.visitButton.OnClick += OnVisitClicked;
			}

			this.victory.SetActive(!battleResult.IsVictory);
			this.defeat.SetActive(battleResult.IsVictory);

			this.goldLabel.text =  Utils.Utils.FormatPrice(battleResult.DefenserLootedResources[1]);
			this.foodLabel.text = Utils.Utils.FormatPrice(battleResult.DefenserLootedResources[2]);
			this.manaLabel.text = Utils.Utils.FormatPrice(battleResult.DefenserLootedResources[3]);

			// Looted resources use indices 1 to 3 (gold, food, mana), matching rewards[i]; index 0
			// is not shown. Icons with a positive amount are placed 200 apart in order: gold 0,
			// food 50, mana 20 hides gold and puts food at x 0 and mana at x 200.
			int amount = 0;
			for(int i = 1; i < 4; i++)
			{
				if (battleResult.DefenserLootedResources [i] > 0)
				{
					this.rewards[i].gameObject.transform.parent = this.rewardsAnchor;
					this.rewards[i].gameObject.transform.localPosition =
						new Vector3(200 * amount, 0f, 10f);
					amount++;
				}
				else
				{
					this.rewards[i].SetActive(false);
				}
			}

			if (battleResult.AttackerName != null)
			{
				this.nameLabel.text = battleResult.AttackerName;
			}

			this.defenseTrophyLabel.text = battleResult.DefenderEarnedTrophies+string.Empty;
			this.attackerTrophyLabel.text = battleResult.AttackerTrophies+string.Empty;

			// Elapsed seconds are server UTC time minus BattleTime, formatted and inserted into
			// the localized timer text.
			var textTime = Utils.Utils.FormatTimeSpan(TimeSpan.FromSeconds(DataManager.Instance.Get<ServerModel>().UTCTime - battleResult.BattleTime));
			this.timeLabel.text = string.Format(Language.Get("WF_GENERAL_TIMER_5"),textTime);

			int totalSpawn = 0;
			int totalDeaths = 0;
			if(battleResult.AttackerUnits != null)
			{
				// amount is reused as the unit icon counter, so it restarts at 0 for the unit row.
				amount = 0;
				foreach(BattleResultUnit unit in battleResult.AttackerUnits)
				{
					// Unit types with no spawns get no icon and add nothing to the totals.
					if(unit.Spawned > 0)
					{
						var unitDataUnit = DataManager.Instance.Get<GameModel>().Get<UnitVO>(unit.Id);

						// Each icon is a clone of the unitIcon template, parented to content at x
						// = 80 + 80 per earlier icon (80, 160, 240, ...), y 90, z -15, and scaled
						// to 0.75.
						GameObject unitItem = GameObject.Instantiate(this.unitIcon.gameObject);
						unitItem.transform.parent = this.content.transform;
						unitItem.transform.localPosition = new Vector3(80 + (amount * 80), 90, -15);
						unitItem.transform.localScale = new Vector3(0.75f, 0.75f, 1f);

						// Dragons share the generic dragon sprite and are told apart by an egg
						// tint; eggColor holds 0-255 channels, divided by 255 for Unity's 0-1
						// Color, and the egg's parent object is switched on.
						if (unitDataUnit.Category == (int)UnitCategory.Dragon)
						{
							unitItem.GetComponent<UnitInfoIconBehaviour>().unitIcon.SetSprite("icon_unit_dragon");

							unitItem.GetComponent<UnitInfoIconBehaviour>().eggIcon.color =
								new Color(unitDataUnit.eggColor[0]/255f, unitDataUnit.eggColor[1]/255f, unitDataUnit.eggColor[2]/255f);

							unitItem.GetComponent<UnitInfoIconBehaviour>().eggIcon.transform.parent.gameObject.SetActive(true);
						}
						else
						{
							unitItem.GetComponent<UnitInfoIconBehaviour>().unitIcon.SetSprite(unitDataUnit.IconName);
						}

						unitItem.GetComponent<UnitInfoIconBehaviour>().countLabel.text = unit.Dead+"/"+unit.Spawned;

						amount++;
						totalDeaths  += unit.Dead;
						totalSpawn += unit.Spawned;
					}
				}
			}

			if(battleResult.AttackerHouseId > 0)
			{
				this.houseIcon.SetSprite("house_"+battleResult.AttackerHouseId);
			}

			// Totals read as deaths/spawned, so units at 2/5 and 1/3 give "3/8"; maxChars is then
			// fitted to the text length.
			this.infoLabel.text = string.Format(Language.Get("WF_PANEL_CONTENT_72"), totalDeaths+"/"+totalSpawn);
			this.infoLabel.maxChars = this.infoLabel.text.Length;
		}

	}
}
