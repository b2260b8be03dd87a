/*
 * Entering subscribes to the battle model's Loose event, asks the model to retreat and plays the
 * retreat stinger. When Loose fires, the result is marked as a defeat and OnBattleFinish is sent.
 * OnExit removes the subscription through the model reference stored on enter.
 */
using UnityEngine;
using DG.Core;
using Zenrorel.Core;
using DG.Gameplay;
using DG.Model;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("DungeonPark/GameState")]
	[Tooltip("Init the battle game state.")]
	public class BattleRetreatGameState : FsmStateAction
	{
		BattleModel battleModel; 
		
		public BattleRetreatGameState()
		{
		}
		
		public override void OnEnter()
		{
			// Register battle events
			battleModel = Singleton<DataManager>.Instance.Get<BattleModel>();
			battleModel.Loose += BattleLoose;

			// The handler is attached before RetreatBattle, so a Loose raised during that call
			// still reaches it.
			battleModel.RetreatBattle();
			
			SoundManager.i.PlayMusic(SoundManager.i.stinger_retreat);
			
			Finish();
		}

		void BattleLoose(object sender, System.EventArgs e)
		{
			battleModel.BattleResult.IsVictory = false;			
			DungeonGame.FSM.SendEvent("OnBattleFinish");
		}		
		
		void CloseBattle()
		{
			DungeonGame.FSM.SendEvent("OnBattleFinish");
		}
		
		public override void OnExit()
		{

			battleModel.Loose -= BattleLoose;
			
		}
		
	}
}
