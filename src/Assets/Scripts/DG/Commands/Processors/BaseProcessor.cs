/*
 * Base for processors that do their work in Process and report the outcome through the Success,
 * Error and ServerError events. Callers fill two key/value stores, data and scriptData, which
 * subclasses read when they build their request. Callers then subscribe to the events and call
 * Process. Each raise helper checks for subscribers first, so raising an event with none attached
 * does nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DG.Commands.Processors
{
	public abstract class BaseProcessor : IProcessor
	{
		//*******************************************************************************
		// Instance Variables
		//*******************************************************************************
		protected IDictionary<string, object> data = new Dictionary<string, object>();
		protected IDictionary<string, object> scriptData = new Dictionary<string, object>();
		
		//*******************************************************************************
		// Events
		//*******************************************************************************

		public event EventHandler<ProcessorEventArgs> Success;
		public event EventHandler<ProcessorEventArgs> Error;
		public event EventHandler<ProcessorEventArgs> ServerError;
		public abstract void Process();
		
		//*******************************************************************************
		// Public - Methods
		//*******************************************************************************
		public void AddData(string key, object value)
		{
			// Setting a key that already exists replaces its value instead of throwing, so the
			// last value written wins.
			if(this.data.ContainsKey(key))
			{
				this.data[key] = value;
			}
			else
			{
				this.data.Add(key, value);
			}
		}

		public void AddScriptData(string key, object value)
		{
			if(this.scriptData.ContainsKey(key))
			{
				this.scriptData[key] = value;
			}
			else
			{
				this.scriptData.Add(key, value);
			}
		}

		public object GetData(string key)
		{
			// Uses the dictionary indexer, so an unknown key throws KeyNotFoundException rather
			// than returning null.
			return this.data[key];
		}

		public object GetScriptData(string key)
		{
			return this.scriptData[key];
		}
		
		//*******************************************************************************
		// Protected - Methods
		//*******************************************************************************
		protected virtual void ProcessErrorResponse(string error )
		{
			// Server failures go to ServerError, not Error, unless a subclass overrides this
			// method.
			this.OnServerError(error);
		}
		
		protected virtual void ProcessSuccessResponse(IDictionary<string, object> response)
		{
			this.OnSucess(response);
		}
		
		/// <summary>
		/// The parameter is typed object, so ProcessorEventArgs uses its object constructor and the
		/// value lands in Result even when it is a string.
		/// </summary>
		protected void OnSucess(object result)
		{
			if(this.Success!=null)
			{
				this.Success(this, new ProcessorEventArgs(result));
			}
		}
		
		protected void OnError(string error)
		{
			if(this.Error!=null)
			{
				this.Error(this, new ProcessorEventArgs(error));
			}
		}
		
		protected void OnServerError(string error)
		{
			if(this.ServerError!=null)
			{
				this.ServerError(this, new ProcessorEventArgs(error));
			}
		}
	}
}
