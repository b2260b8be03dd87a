/*
 * Carries the text of a system message together with its SystemMessageType, for the handlers of a
 * message event.
 */
using System;

namespace DG.Model
{
	public class MessageEventArgs : EventArgs
	{
		#region PROPERTIES

		public MessageEventArgs(string message, SystemMessageType type)
		{
			Message = message;
			Type = type;
		}

		public string Message { get; private set; }

		public SystemMessageType Type { get; private set; }

		#endregion
	}
}
