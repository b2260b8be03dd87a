/*
 * Authenticates with the user name and password kept from construction. Process builds a
 * GameSparks authentication request from those two values alone, ignoring the data and scriptData
 * stores, and passes the inherited OnResult as the reply callback. That callback raises Success or
 * ServerError from the response.
 */
using GameSparks;
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace DG.Commands.Processors
{
	public class GameSparksAuthenticationProcessor : GameSparksProcessor
	{
		//*******************************************************************************
		// Instance Variables
		//*******************************************************************************
		private string userName;
		private string password;
		
		//*******************************************************************************
		// Constructor
		//*******************************************************************************
		public GameSparksAuthenticationProcessor(string userName, string password) : base(string.Empty)
		{
			this.userName = userName;
			this.password = password;
		}
		
		//*******************************************************************************
		// Public - Methods
		//*******************************************************************************
		public override void Process()
		{
			GameSparksApi.authenticationRequest(this.userName, this.password).sendAsync(OnResult);
		}
	}
}
