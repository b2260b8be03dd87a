/*
 * Requests a visit to another user's base through the VisitAFriendR event, sending the friend id.
 * A successful reply is deserialized as a Visit, and its attacker, target and map details are
 * copied into the shared BattleModel. On error, GameManager.Instance.LoadManagement is called
 * before the base error handling.
 */
using DG.Core;
using DG.Model;
using DG.DataStructures;
using Zenrorel.Core;
using Zenrorel.Commands;
using FullSerializer;
using Zenrorel.IO;

namespace DG.Commands.Net
{
	/// <summary>
	/// Game sparks event command.
	/// </summary>
	public class VisitAFriendCommand : GameSparksEventCommand
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DG.Commands.Net.VisitAFriendCommand"/> class.
		/// </summary>
		public VisitAFriendCommand(string friendId) : base("VisitAFriendR")
		{
			this.AddStringData("friendId", friendId);
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="DG.Commands.Net.VisitAFriendCommand"/> class.
		/// </summary>
		public VisitAFriendCommand(string friendId, CommandSuccessHandler successHandler, CommandErrorHandler errorHandler) : base("VisitAFriendR", successHandler, errorHandler)
		{
			this.AddStringData("friendId", friendId);
		}
		
		protected override void OnError(string error)
		{
			GameManager.Instance.LoadManagement();
			
			base.OnError(error);
		}
		
		protected override void OnSuccess(CommandResponse response)
		{
			BattleModel model = DataManager.Instance.Get<BattleModel>();
			// No ResetModel call is made here, so only the fields assigned below are overwritten
			// in the model.
			DataStructures.Visit result = StringSerializationAPI.Deserialize<DataStructures.Visit>(response.OriginalData);
			
			model.AttackerUserId = result.AttackerUserId;
			model.AttackerHouseId = result.AttackerHouseId;
			model.TargetUserId = result.TargetUserId;
			model.Map = result.Map;
			model.TargetUserIsLiked = result.TargetUserIsLiked;
			model.TargetUserLikes = result.TargetUserLikes;
			model.TargetUserName = result.TargetUserName;
			model.TargetUserHouseId = result.TargetUserHouseId;
			// The visited user's trophy count is stored as the defender trophies of the battle
			// result.
			model.BattleResult.DefenderTrophies = result.TargetUserTrophies;
		}
	}
}
