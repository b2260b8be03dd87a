/*
 * Registers a push id through a processor for .PushRegistrationRequest, including the device OS
 * reported by GS.GSPlatform.
 */
using GameSparks.Core;
using DG.Commands.Base;
using DG.Commands.Processors;

namespace DG.Commands.Net
{
	public class PushRegistrationRequestCommand : Command
	{
		public PushRegistrationRequestCommand(string pushId) : base(
			new GameSparksProcessor(".PushRegistrationRequest"))
		{
            Processor.AddData("deviceOS", GS.GSPlatform.DeviceOS);
			Processor.AddData("pushId", pushId);
		}
	}
}
