/*
 * Sends a display name change through a GameSparks processor and, when ProcessResult runs, stores
 * the name this command was built with; the result object itself is not read.
 */
using DG.Commands.Base;
using DG.Commands.Processors;
using DG.Model;
using Zenrorel.Core;
using DG.Core;


namespace DG.Commands.Net
{
	public class ChangeUserDetailsCommand : Command
	{
		private string displayName;
		
		public ChangeUserDetailsCommand(string displayName) : base(new GameSparksProcessor(".ChangeUserDetailsRequest"))
		{
			this.displayName = displayName;
						
			Processor.AddData("displayName", displayName);
		}
		
		protected override void ProcessResult(object result)
		{
			DataManager.Instance.Get<UserModel>().DisplayName = displayName;			
		}
	}
}
