/*
 * Requests cycle completion information with an empty payload and adds no success override; the
 * second constructor forwards success and error handlers to the base.
 */
using DG.Commands.Base;
using DG.Commands.Net;
using DG.Commands.Processors;
using DG.Core;
using DG.DataStructures;
using DG.Model;
using DG.UI;
using DG.Utils;
using Zenrorel.Commands;
using Zenrorel.Core;
using Zenrorel.Net;


namespace DG.Commands.Net
{
	public class GetCycleCompleteInfosCommand : GameSparksEventCommand
	{
		public GetCycleCompleteInfosCommand() : base("GetCycleCompleteInfosR")
		{
		}
		
		public GetCycleCompleteInfosCommand(CommandSuccessHandler successHandler, CommandErrorHandler errorHandler) : base("GetCycleCompleteInfosR", successHandler, errorHandler)
		{
		}
	}
}
