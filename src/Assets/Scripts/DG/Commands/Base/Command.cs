/*
 * Wraps an IProcessor as a command. The constructor subscribes to the processor's Success, Error
 * and ServerError events, and Execute starts the processor. Each event is passed to a handler
 * delegate, which is either supplied by the caller or one of the overridable Process methods. On
 * success, while AutoComplete is true, Completed is raised so a queue such as CommandStack can
 * start its next command. Errors only reach the handlers and do not raise Completed.
 */
using System;
using UnityEngine;

using Zenrorel.Commands;
using DG.Commands.Processors;
using DG.Core;
using DG.Model;

namespace DG.Commands.Base
{
	public class Command : ICommand
	{
		public delegate void CommandSuccessHandler( object result ) ;
		public delegate void CommandErrorHandler( string error ) ;
		public delegate void CommandTimeOutHandler() ;

		public event EventHandler Completed;

		private CommandSuccessHandler successHandler;
		private CommandErrorHandler errorHandler;
		private CommandErrorHandler serverErrorHandler;
		public Processors.IProcessor Processor { get; protected set; }
		private CommandTimeOutHandler timeoutHandler;
		public bool AutoComplete{get;set;}
        public Command(Processors.IProcessor processor) : this(processor, null, null, null)
        {
			this.successHandler = new CommandSuccessHandler(this.ProcessResult) ;
            this.errorHandler = new CommandErrorHandler(this.ProcessError);
            this.serverErrorHandler = new CommandErrorHandler(ProcessServerError);
            this.timeoutHandler = new CommandTimeOutHandler(ProcessTimeOut);

        }
		public Command( Processors.IProcessor processor, CommandSuccessHandler successHandler, CommandErrorHandler errorHandler, CommandTimeOutHandler timeoutHandler)
		{
            this.successHandler = ( successHandler != null ? successHandler : new CommandSuccessHandler(this.ProcessResult));
			this.errorHandler = ( errorHandler != null ? errorHandler : new CommandErrorHandler(this.ProcessError));
            // Server errors go to the caller's error handler when one is given, and otherwise to
            // ProcessServerError, so a custom error handler receives both kinds.
            this.serverErrorHandler = ( errorHandler != null ? errorHandler : new CommandErrorHandler(ProcessServerError));
            this.timeoutHandler = ( timeoutHandler != null ? timeoutHandler : new CommandTimeOutHandler(ProcessTimeOut));

            this.Processor = processor;
            // The command stays subscribed until its finalizer runs, so any later event from the
            // same processor reaches it again.
            this.Processor.Success += OnSuccess;
            this.Processor.Error += OnError;
            this.Processor.ServerError += OnServerError; 

            AutoComplete = true;

        }
		~Command()
        {
			this.Processor.Success -= OnSuccess ;
			this.Processor.Error -= OnError ;
            this.Processor.ServerError -= OnServerError;
        }
        public void Execute()
		{
			this.Processor.Process() ;
		}
		private void OnSuccess(object sender, ProcessorEventArgs e) 
		{
			if ( successHandler != null )
            {
                successHandler(e.Result);
            }
            // With AutoComplete off, the success handler or the owner must call Complete, or a
            // CommandStack waiting on this command never advances.
            if (AutoComplete)
            {
                Complete();
            }
		}
		/// <summary>
		/// Does not call Complete, so after an error Completed is raised only if a handler calls
		/// Complete itself.
		/// </summary>
		private void OnError(object sender, ProcessorEventArgs e) 
		{
			if ( errorHandler != null )
            {
                errorHandler(e.Error);
            }

		}
        private void OnServerError(object sender, ProcessorEventArgs e)
        {
            if (serverErrorHandler != null)
            {
                serverErrorHandler(e.Error);
            }
        }
		protected virtual void ProcessError( string error )
		{
            // Passes the error string through Language.Get and shows the text as a negative system
            // message on the GameModel.
            DataManager.Instance.Get<GameModel>().DisplayMessage(Language.Get(error),SystemMessageType.Negative);
		}
        protected virtual void ProcessServerError(string error)
        {
            Debug.LogError(error);
        }
        protected virtual void ProcessTimeOut()
        {
            GameManager.Instance.ShowNoConnectionPopup();
        }
        protected virtual void ProcessResult(object result)
		{
		}
		public void Complete()
		{
			if ( Completed != null )
			{
				// v Dispara el evento para que alguien del exterior este registrado y lo capture para saber cuando la commands estan finalizados.
				Completed( this, EventArgs.Empty );
			}
		}
	}
}
