/*
 * Runs queued ICommands strictly one after another. Execute records the queue length and starts
 * the first command. Each Completed event unsubscribes from the finished command and starts the
 * next one. When the queue is empty, Complete is raised.
 */
using System;
using System.Collections.Generic;
using DG.Commands.Base;
using Zenrorel.Commands;
namespace DG.Commands.Base
{
	public class CommandStack
	{
		
		private Queue<ICommand> commandsToCall ;
		private ICommand currentCommand ;
		private int initialQueueSize;
		
		public CommandStack()
		{
			commandsToCall = new Queue<ICommand>() ;
		}
		/// <summary>
		/// The stack is set of commandas that are executed one by one with no parallel request.
		/// </summary>
		public event EventHandler Complete;

		public float CompleteRatio()
		{
			// Counts the running command as unfinished. With 4 queued at start, 2 still waiting
			// and one running, the ratio is (4 - 2 - 1) / 4 = 0.25.
			return initialQueueSize > 0 ? (float)(initialQueueSize - commandsToCall.Count - (currentCommand != null ? 1 : 0))/(float)initialQueueSize : 0f;
		}
		public void Add( ICommand command )
		{
			commandsToCall.Enqueue( command ) ;
		}
		public void Execute()
		{
			initialQueueSize = commandsToCall.Count;
			ExecuteNextCommand() ;
		}
		private void ExecuteNextCommand()
		{
			// On an empty queue Dequeue throws, so at least one command must be added before
			// Execute.
			currentCommand = commandsToCall.Dequeue() ;
			currentCommand.Completed += OnCommandComplete ;
			currentCommand.Execute() ;
		}
		private void OnCommandComplete( object sender, EventArgs e )
		{
			currentCommand.Completed -= OnCommandComplete ;
			if ( commandsToCall.Count > 0 )
			{
				ExecuteNextCommand() ;
			}
			else
			{
				currentCommand = null ;
				if ( Complete != null )
				{
					Complete( this, EventArgs.Empty ) ;
				}
			}
		}
	}
}
