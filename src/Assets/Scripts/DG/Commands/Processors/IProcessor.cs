/*
 * Defines a command processor with keyed data stores and outcome events. Plain data and script
 * data are kept under separate keys. Process runs the command; handlers for Success, Error and
 * ServerError should be attached before calling it.
 */
using System;

namespace DG.Commands.Processors
{
	public interface IProcessor
	{
		event EventHandler<ProcessorEventArgs> Success;
		event EventHandler<ProcessorEventArgs> Error;
		event EventHandler<ProcessorEventArgs> ServerError;
		void AddData (string key, object value);
		void AddScriptData (string key, object value);
		object GetData (string key);
		object GetScriptData (string key);
		void Process ();
	}
}
