/*
 * Prepares the player's home map. OnEnter may show the last-cycle popup once and syncs quests. It
 * then either fetches a save game or uses what is already loaded before initialising the map. The
 * chain runs InitMap, MapInitiated, map Load and then OnMapLoaded, which refreshes the HUD unit
 * status and finishes the action.
 */
using UnityEngine;
using PridaTor.Utils.Pooling;
using System;
using DG.UI;
using HutongGames.PlayMaker;

using Zenrorel.Net;
using Zenrorel.Core;
using DG.Model;
using DG.Core;
using DG.Authentication;
using DG.Gameplay;
using DG.Data;
using DG.Utils;
using DG.View.Mediator;
using DG.Commands;
using DG.Commands.Net;

namespace HutongGames.PlayMaker.Actions
{	
	[ActionCategory("DungeonPark/GameInit")]
	[Tooltip("Init the game.")]
	public class DGGameInit : FsmStateAction {

		//Models------------------------------------------
		private ServerModel serverModel;
		private MapModel mapModel;
		private UserModel userModel;

		//Mediators----------------------------------------
		public HudMediator hudMediator;

		public GameObject Loading;

		public tk2dSprite bg;

		public DGGameInit() {
			 
		}
		
		public override void OnEnter()
		{
			serverModel = Singleton<DataManager>.Instance.Get<ServerModel> ();
			mapModel = Singleton<DataManager>.Instance.Get<MapModel> ();
			userModel = Singleton<DataManager>.Instance.Get<UserModel> ();

			if (serverModel.IsCycle) 
			{
				// The popup needs a last cycle and no tutorial steps, and shows once, recorded by
				// the lastCyclePopupViewed tag.
				if (serverModel.LastCycle != null && userModel.TutorialSteps.Count == 0) 
				{
					if (!userModel.HasTag ("lastCyclePopupViewed") || !userModel.GetBooleanTag ("lastCyclePopupViewed")) 
					{
						PopupHelper.DisplayLastCyclePopup ();
						userModel.AddTag ("lastCyclePopupViewed", true);
					}
				}
			}

			Singleton<ExternalAuthentication>.Instance.LinkWithGameSparks (ExternalPlatform.GooglePlayGameServices, ExternalPlatformAction.Check);

            //Sync user compeleted quests
            userModel.SyncQuests(userModel.Quests.ToArray());

			// The loading object appears only for the fetch. The no-fetch path sets this flag, so
			// the next entry fetches the save game.
			if (GameManager.Instance.isSavegameNeeded) 
			{
				Loading.SetActive(true);
				bg.gameObject.SetActive(true);
				GetSaveGameCommand getSaveGameCommand = new GetSaveGameCommand ();
				getSaveGameCommand.Completed += OnGetSaveGameComplete;
				getSaveGameCommand.Execute();
			} 
			else 
			{
				Singleton<DataManager>.Instance.Get<UnitModel> ().MainUserId = userModel.UserId;
				
				bg.gameObject.SetActive(true);
				GameManager.Instance.isSavegameNeeded = true;
				InitMap();
			}
		}

		private void OnGetSaveGameComplete(object sender, System.EventArgs e)
		{
			Singleton<DataManager>.Instance.Get<UnitModel> ().MainUserId = userModel.UserId;

			GetSaveGameCommand command = (GetSaveGameCommand)sender;
			// Detaching here keeps a later completion of the same command from calling InitMap
			// again.
			command.Completed -= OnGetSaveGameComplete;
			InitMap ();
		}

		private void InitMap () 
		{
			DungeonMap dungeonMap = GameObject.FindGameObjectWithTag("Map").GetComponent<DungeonMap>();
			// Subscribing before InitMap catches the event even if InitMap raises it immediately.
			mapModel.MapInitiated += OnMapInitiated;
			mapModel.InitMap (dungeonMap);
		}

		private void OnMapInitiated (object sender, System.EventArgs e) 
		{
			mapModel.MapInitiated -= OnMapInitiated;
			mapModel.Load (userModel.SaveGameMap, userModel.HasTroopsRequests, userModel.UserId, false, OnMapLoaded);
		}

		private void OnMapLoaded()
		{
			hudMediator.UpdateUnitStatus();
			Finish ();
		}

		public override void OnExit()
		{
			// Loading is destroyed, not hidden, when the state exits.
			if(Loading != null)
			{
				UnityEngine.Object.Destroy(Loading);
			}
		}
	}
}
