/*
 * Sends a game auth token and a numeric user id so the server can consume all of the user's packs;
 * no response handling is added here.
 */
using DG.Commands.Base;
using DG.Commands.Net;
using DG.Commands.Processors;
using DG.DataStructures;
using DG.Model;
using DG.VO;
using Zenrorel.Commands;
using Zenrorel.Core;


namespace DG.Commands.Net
{
	public class ConsumeAllKongregatePacksCommand : GameSparksEventCommand
	{
		public ConsumeAllKongregatePacksCommand(string gameAuthToken, int userId) : base("ConsumeAllKongregatePacksR")
		{
			AddStringData("gameAuthToken", gameAuthToken);
			AddNumberData("userId", userId);
		}
	}
}
