/*
 * Registers a new account with the user name, password and display name kept from construction.
 * Process sends a GameSparks registration request built from just those three values, without the
 * data or scriptData stores. The reply is handled by the inherited OnResult, which raises Success
 * or ServerError.
 */
using GameSparks;
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace DG.Commands.Processors
{
	public class GameSparksRegistrationProcessor : GameSparksProcessor
	{
		//*******************************************************************************
		// Instance Variables
		//*******************************************************************************
		private string userName;
		private string password;
		private string displayName;
		
		//*******************************************************************************
		// Constructor
		//*******************************************************************************
		public GameSparksRegistrationProcessor(string userName, string password, string displayName) : base(string.Empty)
		{
			this.userName = userName;
			this.password = password;
			this.displayName = displayName;
		}
		
		//*******************************************************************************
		// Public - Methods
		//*******************************************************************************
		public override void Process()
		{
			GameSparksApi.registrationRequest(this.userName, this.password, this.displayName).sendAsync(OnResult);
		}
	}
}
