/*
 * Builds and sends one server request identified by a service name. Callers chain the Add methods
 * to collect typed values in a ServerRequestData, then call Execute. Execute converts that data to
 * GameSparks form, copies it into a request object of type T and sends it. The reply comes back to
 * OnCommandResult, which runs the overridable OnSuccess or OnError hook first, then the handler
 * passed to the constructor, and raises Completed last in both cases.
 */
using System;
using Zenrorel.Net;

namespace Zenrorel.Commands
{
	/// <summary>
	/// Server request command.
	/// </summary>
	public class ServerRequestCommand<T, U> : ICommand where T : IServerRequest<T, GameSparksServerResponse>, new() where U : IServerDataSerializer<string>, new()
	{
		//*******************************************************************************
		// Instance Variables
		//*******************************************************************************
		protected T serverRequest;

		/// <summary>
		/// Holds the values from the Add methods until Execute copies them into serverRequest;
		/// nothing is sent before then.
		/// </summary>
		private ServerRequestData commandData;
		protected string serviceName;
		protected CommandSuccessHandler successHandler;
        protected CommandErrorHandler errorHandler;

        //*******************************************************************************
		// Constructor
		//*******************************************************************************
        public ServerRequestCommand(string serviceName) : this(serviceName, null, null)
        {
        }

		public ServerRequestCommand(string serviceName, CommandSuccessHandler successHandler, CommandErrorHandler errorHandler)
		{
			this.serverRequest = new T();
			// The service name is set on the request at construction, so the target service is
			// fixed for the life of the command.
			this.serverRequest.ServiceId = serviceName;

			this.commandData = new ServerRequestData();
			this.serviceName = serviceName;
			// Either handler may be null, because OnCommandResult checks each one before calling
			// it.
			this.successHandler = successHandler;
			this.errorHandler = errorHandler;
		}

		//*******************************************************************************
		// Delegates
		//*******************************************************************************
		public delegate void CommandSuccessHandler(CommandResponse result);
		public delegate void CommandErrorHandler(string error);
		
		//*******************************************************************************
		// Events
		//*******************************************************************************
		public event EventHandler Completed;

		//*******************************************************************************
		// Public - Methods
		//*******************************************************************************		
		public ServerRequestCommand<T, U> AddData(string key, object value)
        {
            // Each Add method returns this, so calls can be chained, for example
            // AddNumberData("blockX", 3).AddNumberData("blockY", 7).
            this.commandData.Add(key, value);
            return this;
        }

        public ServerRequestCommand<T, U> AddBooleanData(string key, bool value)
        {
            this.commandData.AddBoolean(key, value);
			return this;
        }

        public ServerRequestCommand<T, U> AddDateData(string key, DateTime value)
        {
            this.commandData.AddDate(key, value);
			return this;
        }

        public ServerRequestCommand<T, U> AddJSONStringAsObjectData(string key, string value)
        {
            this.commandData.AddJSONStringAsObject(key, value);
			return this;
        }

        /// <summary>
        /// The double, float, int and long overloads all forward to ServerRequestData.AddNumber.
        /// The compiler picks one by the argument's static type, so an int argument binds to the
        /// int overload, not to this one.
        /// </summary>
        public ServerRequestCommand<T, U> AddNumberData(string key, double value)
        {
            this.commandData.AddNumber(key, value);
			return this;
        }

        public ServerRequestCommand<T, U> AddNumberData(string key, float value)
        {
            this.commandData.AddNumber(key, value);
			return this;
        }

        public ServerRequestCommand<T, U> AddNumberData(string key, int value)
        {
            this.commandData.AddNumber(key, value);
			return this;
        }

        public ServerRequestCommand<T, U> AddNumberData(string key, long value)
        {
            this.commandData.AddNumber(key, value);
			return this;
        }

        public ServerRequestCommand<T, U> AddNumberListData(string key, System.Collections.Generic.List<double> value)
        {
            this.commandData.AddNumberList(key, value);
			return this;
        }

        public ServerRequestCommand<T, U> AddNumberListData(string key, System.Collections.Generic.List<float> value)
        {
            this.commandData.AddNumberList(key, value);
			return this;
        }

        public ServerRequestCommand<T, U> AddNumberListData(string key, System.Collections.Generic.List<int> value)
        {
            this.commandData.AddNumberList(key, value);
			return this;
        }

        public ServerRequestCommand<T, U> AddNumberListData(string key, System.Collections.Generic.List<long> value)
        {
            this.commandData.AddNumberList(key, value);
			return this;
        }

        public ServerRequestCommand<T, U> AddObjectData(string key, IServerRequestData value)
        {
            this.commandData.AddObject(key, value);
			return this;
        }

        public ServerRequestCommand<T, U> AddObjectListData(string key, System.Collections.Generic.IList<IServerRequestData> value)
        {
            this.commandData.AddObjectList(key, value);
			return this;
        }

        public ServerRequestCommand<T, U> AddStringData(string key, string value)
        {
            this.commandData.AddString(key, value);
			return this;
        }

        public ServerRequestCommand<T, U> AddStringListData(string key, System.Collections.Generic.List<string> value)
        {
            this.commandData.AddStringList(key, value);
			return this;
        }
		
		public void Execute()
		{
			// The collected data is converted to GameSparks request data, and each pair is written
			// with the indexer. A key already present in serverRequest.Data is therefore
			// overwritten rather than duplicated.
			foreach (System.Collections.Generic.KeyValuePair<string, object> pair in GameSparksServerRequest.ToGSRequestData(this.commandData).BaseData)
			{
				this.serverRequest.Data[pair.Key] = pair.Value;
			}
			// The outcome comes through the OnCommandResult callback rather than a return value.
			// Calling Execute again would copy the data once more and send a second request.
			this.serverRequest.Send(this.OnCommandResult);
		}
		
		//*******************************************************************************
		// Private - Methods
		//*******************************************************************************
		private void OnCommandResult(GameSparksServerResponse response)
		{
			if(response.Success)
			{
				// A single CommandResponse is built, and the same instance goes to OnSuccess and
				// to the success handler.
				CommandResponse commandResponse = new CommandResponse(response);
				// The override runs before the caller's handler, so subclasses can update shared
				// models from the response before the handler sees it.
				this.OnSuccess(commandResponse);

				if(this.successHandler != null)
				{
					this.successHandler(commandResponse);
				}
				
				this.RaiseCompletedEvent();
			}
			else
			{
				// The server message is the only error detail passed on, first to the OnError
				// override and then to the error handler.
				this.OnError(response.Message);

                if (this.errorHandler != null)
                {
                    this.errorHandler(response.Message);
                }
				
				// Completed fires after the hooks and handlers on both the success and the error
				// path; if any of them throws, Completed is not raised.
				this.RaiseCompletedEvent();
			}
		}

		//*******************************************************************************
		// Protected - Methods
		//*******************************************************************************
		protected virtual void OnError( string error)
		{

		}

		/// <summary>
		/// Both hooks are empty here, so an override that calls the base method adds nothing.
		/// </summary>
		protected virtual void OnSuccess( CommandResponse response)
		{
			
		}

		//*******************************************************************************
		// Private - Methods
		//*******************************************************************************
		private void RaiseCompletedEvent()
		{
			// Checks for subscribers first, so raising the event with none attached does nothing.
			if (this.Completed != null)
			{
				this.Completed(this, EventArgs.Empty);
			}
		}
	}
}
