/*
 * Triggers a server event with no payload; OnSuccess is overridden with an empty body, so success
 * changes no local state here.
 */
using DG.Commands.Base;
using DG.Commands.Processors;
using Zenrorel.Commands;
using Zenrorel.Core;



namespace DG.Commands.Net
{
	public class CreateConfigFileCommand : GameSparksEventCommand
	{
		public CreateConfigFileCommand() : base("CreateCSharpConfigFileR")
		{
		}
		
		protected override void OnSuccess(CommandResponse response) {
		}
	}
}
