/*
 * Buys a shield by id; the reply is parsed into BuyShieldResult, and its immunity time and then
 * its resource array are written to the user model.
 */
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
	public class BuyShieldCommand : GameSparksEventCommand
	{
		public BuyShieldCommand(int shieldId) : base("BuyShieldR")
		{
			SetData(shieldId);
		}	
		
		/// <summary>
		/// The one place that adds the request payload.
		/// </summary>
		private void SetData(int shieldId)
		{
			AddNumberData("shieldId", shieldId);
		}
		
		protected override void OnSuccess(CommandResponse response)
		{	
			BuyShieldResult result = StringSerializationAPI.Deserialize<BuyShieldResult>(response.OriginalData);

			UserModel user = DataManager.Instance.Get<UserModel>();
			user.UpdateImunity(result.ImmunityTime);
			user.SetResources(result.Resources);
		}
	}
}
