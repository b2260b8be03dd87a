/*
 * Fires a server event with no data and an empty OnSuccess, so a reply leaves local state as it
 * was.
 */
using DG.Commands.Base;
using DG.Commands.Processors;
using Zenrorel.Commands;
using Zenrorel.Core;



namespace DG.Commands.Net
{
	public class CreateEnumsFileCommand : GameSparksEventCommand
	{
		public CreateEnumsFileCommand() : base("CreateCSharpEnumsR")
		{
		}
		
		protected override void OnSuccess(CommandResponse response) {
		}
	}
}
