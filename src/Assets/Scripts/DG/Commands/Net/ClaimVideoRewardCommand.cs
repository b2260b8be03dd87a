/*
 * Builds a video reward token on the client and sends it through ClaimRewardCommand, so success
 * handling is inherited from it.
 */
using DG.Commands.Base;
using DG.Commands.Net;
using DG.Commands.Processors;
using DG.Core;
using DG.Model;
using DG.Utils;
using Zenrorel.Commands;
using Zenrorel.Core;
using Zenrorel.Net;


namespace DG.Commands.Net
{
	public class ClaimVideoRewardCommand : ClaimRewardCommand
	{
		public ClaimVideoRewardCommand() : base(GenerateToken()) {
		}

		/// <summary>
		/// Static because it runs inside the base constructor call, before the instance exists;
		/// type, server UTC time and player id are serialized to JSON, then encrypted with
		/// Config.ENCRYPTION_KEY.
		/// </summary>
		static private string GenerateToken() {
			UserModel user = DataManager.Instance.Get<UserModel>();
			
			ServerRequestData data = new ServerRequestData();
			data.AddString("type", "video");
			data.AddNumber("time", DataManager.Instance.Get<ServerModel>().UTCTime);
			data.AddString("playerId", user.UserId);
			
			return Encryption.AESEncrypt(new ServerDataJSONSerializer().Serialize(data), Config.ENCRYPTION_KEY);
		}
	}
}
