/*
 * Wraps the MessageVO that a service message event delivers to its handlers.
 */
using System;
using DG.VO;

namespace DG.Model
{
	public class ServiceMessageEventArgs : EventArgs
	{
		#region PROPERTIES

		public ServiceMessageEventArgs(MessageVO message)
		{
			Message = message;
		}

		public MessageVO Message { get; private set; }

		#endregion
	}
}
