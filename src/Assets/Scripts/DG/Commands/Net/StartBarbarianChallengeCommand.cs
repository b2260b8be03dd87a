/*
 * Asks the server to start a challenge at a map block through the StartBarbarianChallengeR event,
 * sending the block coordinates as number data. On success it deserializes the reply and rebuilds
 * the shared BattleModel from it. On error it calls GameManager.Instance.LoadManagement before the
 * base error handling runs.
 */
using System;
using DG.Core;
using DG.Model;
using PridaTor.Utils;
using Zenrorel.Commands;
using Zenrorel.IO;

namespace DG.Commands.Net
{
	/// <summary>
	/// Game sparks event command.
	/// </summary>
	public class StartBarbarianChallengeCommand : GameSparksEventCommand
	{
		/// <summary>
		/// Kept so that OnSuccess can record the coordinates the request was sent with, because the
		/// result type has no coordinate fields.
		/// </summary>
		private int blockX;
		private int blockY;

		/// <summary>
		/// Initializes a new instance of the <see cref="DG.Commands.Net.StartBarbarianChallengeCommand"/> class.
		/// </summary>
		public StartBarbarianChallengeCommand(int blockX, int blockY) : base("StartBarbarianChallengeR")
		{
			this.SetData(blockX, blockY);
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="DG.Commands.Net.StartBarbarianChallengeCommand"/> class.
		/// </summary>
		public StartBarbarianChallengeCommand(int blockX, int blockY, CommandSuccessHandler successHandler, CommandErrorHandler errorHandler) : base("StartBarbarianChallengeR", successHandler, errorHandler)
		{
			this.SetData(blockX, blockY);
		}
		
		/// <summary>
		/// Both constructors call this. It stores the coordinates and also adds them to the request
		/// payload under the keys blockX and blockY.
		/// </summary>
		private void SetData(int blockX, int blockY)
		{
			this.blockX = blockX;
			this.blockY = blockY;
			this.AddNumberData("blockX", blockX);
			this.AddNumberData("blockY", blockY);
		}
		
		protected override void OnError(string error)
		{
			GameManager.Instance.LoadManagement();
			
			base.OnError(error);
		}
		
		protected override void OnSuccess(CommandResponse response)
		{
			BattleModel model = DataManager.Instance.Get<BattleModel>();
			// The reply is read from the raw response text. If the reply's Troops array is null,
			// the unit loop below throws a NullReferenceException on Length.
			StartBarbarianChallengeResult result = StringSerializationAPI.Deserialize<StartBarbarianChallengeResult>(response.OriginalData);
			
			// Set the predefined data:
			model.ResetModel();
			model.BarbarianCoords = new TwoDPoint(this.blockX, this.blockY);
			model.BattleResult.BattleId = result.ChallengeId;
			model.ChallengeReward = result.Reward;
			model.ChallengeLevel = result.Level;
			model.AttackerUserId = result.AttackerUserId;
			model.TargetUserId = result.TargetUserId;
			model.Map = result.Map;
			model.TargetUserLikes = result.TargetUserLikes;
			model.TargetUserName = result.TargetUserName;
			model.TargetUserHouseId = result.TargetUserHouseId;
			model.AttackerUnitResearches = result.UnitResearches;
			model.TargetUserUnitResearches = result.TargetUserUnitResearches;
			
			// Add the units:
			for (int i = 0, iMax = result.Troops.Length; i < iMax; ++i)
				model.Units.Add(result.Troops[i].Id, result.Troops[i].Count);
		}
	}
}
