/*
 * Runs a new LoadResourcesProcessor with Command's default handlers.
 */
using DG.Commands.Base;
using DG.Commands.Processors;
using DG.Model;
namespace DG.Commands.Game
{
	public class LoadResourcesCommand : Command
	{
		public LoadResourcesCommand() : base(new LoadResourcesProcessor())
		{
		}
	}
}
