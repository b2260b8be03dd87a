/*
 * Event data for processors: one constructor fills Result and the other fills Error, leaving the
 * remaining property null.
 */
using System;

namespace DG.Commands.Processors
{
	public class ProcessorEventArgs : EventArgs
	{
		public ProcessorEventArgs( object result)
		{
			this.Result = result;
		}
		
		public ProcessorEventArgs( string error)
		{
			this.Error = error;
		}
		
		public object Result { get; private set; }
		public string Error { get; private set; }
	}
}
