/*
 * Requests a battle replay by id and copies the parsed reply into the shared BattleModel. That
 * covers players, houses, map, loot, likes, unit researches, unit counts, the battle result and
 * the replay itself. The reply's JSON text is deserialized into a ReplayResult and then written to
 * the model field by field.
 */
using System.Collections.Generic;
using Zenrorel.Commands;
using DG.Core;
using DG.Model;
using Zenrorel.Core;
using DG.DataStructures;
using Zenrorel.IO;
namespace DG.Commands.Net
{
	public class BattleReplayCommand : GameSparksEventCommand
	{
		public BattleReplayCommand(string battleId) : base("BattleReplayR")
		{
			this.AddStringData("battleId", battleId);
		}
        public BattleReplayCommand(string battleId, CommandSuccessHandler successHandler, CommandErrorHandler errorHandler)
            : base("BattleReplayR", successHandler, errorHandler)
		{
			this.AddStringData("battleId", battleId);
		}
        protected override void OnError(string error)
        {
            // Calls GameManager.LoadManagement before the inherited error handling runs, then
            // passes the error on.
            GameManager.Instance.LoadManagement();
            base.OnError(error);
        }

		protected override void OnSuccess(CommandResponse response)
		{
			BattleModel _model = DataManager.Instance.Get<BattleModel>();
			ReplayResult replayResult = StringSerializationAPI.Deserialize<ReplayResult>(response.OriginalData);

			_model.AttackerUserId = replayResult.AttackerUserId;
			_model.AttackerHouseId = replayResult.AttackerHouseId;
			_model.TargetUserId = replayResult.TargetUserId;
			_model.Map = replayResult.Map;
			_model.LootableResources = replayResult.LootableResources;
			_model.TargetUserIsLiked = replayResult.TargetUserIsLiked;
			_model.TargetUserLikes = replayResult.TargetUserLikes;
			_model.TargetUserName = replayResult.TargetUserName;
			_model.TargetUserHouseId = replayResult.TargetUserHouseId;

			// The replay's UserUnitResearches belong to the attacker, so they fill the attacker
			// field.
			_model.AttackerUnitResearches = replayResult.UserUnitResearches;
			_model.TargetUserUnitResearches = replayResult.TargetUserUnitResearches;

			int amount = replayResult.Units.Length;
			
			// Adds each unit's id and count to the model's existing Units collection, which is not
			// cleared here.
			for(int i=0; i<amount; i++)
			{
				_model.Units.Add(replayResult.Units[i].Id, replayResult.Units[i].Count);
			}

			_model.BattleResult = replayResult.Result;
			_model.Replay = replayResult.Replay;

			// Create aux list with original values
			_model.BattleResult.AttackerUnitsSet = new System.Collections.Generic.List<BattleResultUnit>(_model.BattleResult.AttackerUnits);
			// Both copies are new lists, so later changes to the AttackerUnits and DefenserUnits
			// lists leave them as they were, though the BattleResultUnit objects are shared.
			_model.BattleResult.DefenserUnitsSet = new System.Collections.Generic.List<BattleResultUnit>(_model.BattleResult.DefenserUnits);

		}
	}
}
