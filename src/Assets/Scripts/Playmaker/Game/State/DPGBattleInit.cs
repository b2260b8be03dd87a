/*
 * Sets up a battle scene for the type stored in battleModel. OnEnter shows the loading object and
 * runs the server command for that type. InitBattleCommandComplete loads the target map and, for
 * every type except Visit, initialises the battle and preloads unit pools. OnMapLoaded then starts
 * the battle timer, hides the loading object and fires the FSM event matching the type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PridaTor.Utils.Pooling;
using HutongGames.PlayMaker;

using Zenrorel.Core;
using Zenrorel.Commands;
using DG.Model;
using DG.Core;
using DG.Gameplay;
using DG.Commands;
using DG.Commands.Net;

namespace HutongGames.PlayMaker.Actions
{	
	[ActionCategory("DungeonPark/GameInit")]
	[Tooltip("Init the game.")]
	public class DPGBattleInit : FsmStateAction {

		public FsmEvent battleInitializedEvent;
		public FsmEvent visitInitializedEvent;
		public FsmEvent autoAttackInitializedEvent;
		public FsmEvent replayInitializedEvent;

		private MapModel mapModel;
		private UserModel userModel;
		private BattleModel battleModel;
		private PrefabModel prefabModel;
		private ICommand initBattleCommand;

		public GameObject Loading;

		public DPGBattleInit() {
			 
		}
		
		public override void OnEnter()
		{
			mapModel = Singleton<DataManager>.Instance.Get<MapModel>();
			userModel = Singleton<DataManager>.Instance.Get<UserModel>();
			battleModel = Singleton<DataManager>.Instance.Get<BattleModel>();
			prefabModel = Singleton<DataManager>.Instance.Get<PrefabModel>();

			Loading.SetActive (true);

			// Every command reports to InitBattleCommandComplete; a type not listed here starts no
			// command.
			switch (battleModel.Type) {
			case BattleModel.BattleType.Visit:
				initBattleCommand = new VisitAFriendCommand (battleModel.MapId, InitBattleCommandComplete, null);
				initBattleCommand.Execute ();
				break;
			case BattleModel.BattleType.Replay:
				initBattleCommand = new BattleReplayCommand (battleModel.BattleResult.BattleId, InitBattleCommandComplete, null);
				initBattleCommand.Execute ();
				break;
			case BattleModel.BattleType.AutoAttack:
                SoundManager.i.PlayMusic(SoundManager.i.music_battle);
                initBattleCommand = new StartBarbarianChallengeCommand (battleModel.BarbarianCoords.X, battleModel.BarbarianCoords.Y, InitBattleCommandComplete, null);
				initBattleCommand.Execute ();
				break;
			case BattleModel.BattleType.PVE:
			case BattleModel.BattleType.PVP:
                // PVE and PVP turn off the idle check and stop music, while auto attack starts
                // battle music instead.
                GameManager.Instance.checkforIdle = false;
                SoundManager.i.StopMusic();
				List<int> houses = new List<int> ();
				if (battleModel.Type == BattleModel.BattleType.PVP) 
				{
					// Collects house ids from -1 to 8 whose House_ preference equals 1, skipping
					// the player's own house. With own house 2 and only House_3 set to 1, the
					// array is [3].
					for (int i = -1; i <= 8 ; i++) 
					{
						if (userModel.HouseId != i && PlayerPrefs.HasKey ("House_" + i) && PlayerPrefs.GetInt ("House_" + i) == 1) 
						{
							houses.Add (i);
						}
					}
				}
				initBattleCommand = new InitBattleCommand (battleModel.Type, battleModel.MapId, houses.ToArray(), battleModel.byPass, InitBattleCommandComplete, null);
				initBattleCommand.Execute ();
				break;
			}
		}

		private void InitBattleCommandComplete(CommandResponse response)
		{
            // byPass was passed to InitBattleCommand and is cleared so it does not carry into the
            // next battle.
            battleModel.byPass = 0;

			Singleton<DataManager>.Instance.Get<UnitModel>().MainUserId = battleModel.AttackerUserId;

			DungeonMap dungeonMap = GameObject.FindGameObjectWithTag("Map").GetComponent<DungeonMap>();
			mapModel.InitMap (dungeonMap);
			// OnMapLoaded continues the setup once the map for the target user has loaded.
			mapModel.Load (battleModel.Map, false, battleModel.TargetUserId, true, OnMapLoaded);

			switch (battleModel.Type) {
			case BattleModel.BattleType.AutoAttack:
			case BattleModel.BattleType.PVE:
			case BattleModel.BattleType.PVP:
			case BattleModel.BattleType.Replay:
					
				battleModel.InitBattle ();

				foreach(KeyValuePair<int, int> unit in Singleton<DataManager>.Instance.Get<BattleModel>().Units)
	            {
					if(unit.Value > 0)
					{
						// Each unit type with a positive count gets a pool preloaded with that
						// count and limitAmount set to it, matching the troops AutoAttackGameState
						// and other states spawn.
						PoolManager.Get("OffensiveUnits").Preload (new PrefabPool () {
							prefab = prefabModel.UnitPrefabs [unit.Key],
							preloadAmount = unit.Value,
							limitInstances = true,
							limitAmount = unit.Value
						}
						);
					}
	            }

				break;
			}
		}



		private void OnMapLoaded()
		{
			battleModel.InitBattleTimer ();

			Loading.SetActive (false);

			// Each battle type hands off through its own inspector-assigned FSM event; PVE and PVP
			// share one.
			switch (battleModel.Type) {
			case BattleModel.BattleType.Visit:
				Fsm.Event (visitInitializedEvent);
				break;
			case BattleModel.BattleType.Replay:
				Fsm.Event (replayInitializedEvent);
				break;
			case BattleModel.BattleType.AutoAttack:
				Fsm.Event (autoAttackInitializedEvent);
				break;
			case BattleModel.BattleType.PVE:
			case BattleModel.BattleType.PVP:
				Fsm.Event (battleInitializedEvent);
				break;
			}
		}

		public override void OnExit()
		{
		}
	}
}
