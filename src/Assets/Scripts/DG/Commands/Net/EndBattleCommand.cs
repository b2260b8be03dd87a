/*
 * Reports a finished battle to the server and, on success, passes the BattleResult from the reply
 * to BattleModel.UpdateBattleResult.
 */
using System;
using System.Collections.Generic;

using DG.Commands.Base;
using DG.Commands.Net;
using DG.Commands.Processors;
using DG.Core;
using DG.DataStructures;
using DG.Model;
using Zenrorel.Commands;
using Zenrorel.Core;
using Zenrorel.IO;

namespace DG.Commands.Net
{
	public class EndBattleCommand : GameSparksEventCommand
	{
		public EndBattleCommand(String battleId, BattleResult result) : base("EndBattleR")
		{
			AddStringData("battleId", battleId);
			
			// The unit sets are copied into arrays sized to their exact counts before ToServerData
			// is called; this writes into the caller's BattleResult. E.g. three attacker units
			// give a three-element AttackerUnits array.
			result.AttackerUnits = new BattleResultUnit[result.AttackerUnitsSet.Count];
			result.DefenserUnits = new BattleResultUnit[result.DefenserUnitsSet.Count];
			result.AttackerUnitsSet.CopyTo(result.AttackerUnits);
			result.DefenserUnitsSet.CopyTo(result.DefenserUnits);
			
			AddObjectData("result", result.ToServerData()); 
		}
		
		protected override void OnSuccess(CommandResponse response)
		{
			BattleEndResult result = StringSerializationAPI.Deserialize<BattleEndResult>(response.OriginalData);
			
			DataManager.Instance.Get<BattleModel>().UpdateBattleResult(result.Result);
		}
	}

	/// <summary>
	/// Wrapper matching the reply's Result field.
	/// </summary>
	public class BattleEndResult {
		public BattleResult Result;
		
		public BattleEndResult() {}
	}
}
