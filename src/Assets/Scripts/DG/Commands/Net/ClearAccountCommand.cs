/*
 * Sends an account clear request with no payload and no response handling of its own.
 */
using DG.Commands.Base;
using DG.Commands.Net;
using DG.Commands.Processors;
using DG.DataStructures;
using DG.VO;
using Zenrorel.Commands;
using Zenrorel.Core;


namespace DG.Commands.Net
{
	public class ClearAccountCommand : GameSparksEventCommand
	{	
		public ClearAccountCommand() : base("ClearAccountR") {}
	}
}
