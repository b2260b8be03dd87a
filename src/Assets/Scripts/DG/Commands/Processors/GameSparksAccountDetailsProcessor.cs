/*
 * Sends a GameSparks account details request with no parameters and routes the reply through the
 * inherited OnResult, which raises Success or ServerError. Neither the data store nor the
 * scriptData store is sent.
 */
using GameSparks;
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace DG.Commands.Processors
{
	public class GameSparksAccountDetailsProcessor : GameSparksProcessor
	{
		//*******************************************************************************
		// Constructor
		//*******************************************************************************
		public GameSparksAccountDetailsProcessor() : base(string.Empty)
		{

		}
		
		//*******************************************************************************
		// Public - Methods
		//*******************************************************************************
		public override void Process()
		{
			GameSparksApi.accountDetailsRequest().sendAsync(OnResult);
		}
	}
}
