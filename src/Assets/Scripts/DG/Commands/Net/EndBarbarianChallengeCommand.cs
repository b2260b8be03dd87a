/*
 * Reports the end of a barbarian challenge, sending its id under the challengeId key and the
 * battle result converted with ToServerData; no response handling is added.
 */
using DG.Commands.Base;
using DG.Commands.Net;
using DG.Commands.Processors;
using DG.DataStructures;
using DG.Model;
using Zenrorel.Commands;
using Zenrorel.Core;


namespace DG.Commands.Net
{
	public class EndBarbarianChallengeCommand : GameSparksEventCommand
	{
		public EndBarbarianChallengeCommand(string battleId, BattleResult result) : base("EndBarbarianChallengeR")
		{
			AddStringData("challengeId", battleId);
			AddObjectData("result", result.ToServerData());
		}
	}
}
