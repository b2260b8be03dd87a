/*
 * Sends the data store as a generic GameSparks request with the scriptData entries attached.
 * Through OnResult, it turns the reply into Success or ServerError.
 */
using System.Collections.Generic;
using GameSparks;
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace DG.Commands.Processors
{
	public class GameSparksProcessor : BaseProcessor
	{
		//*******************************************************************************
		// Constructor
		//*******************************************************************************
		public GameSparksProcessor( string className)
		{
			// Subclasses pass string.Empty to skip the @class entry. A null name is not equal to
			// string.Empty, so it would be stored.
			if(className!=string.Empty)
			{
				this.AddData("@class", className);
			}
		}
		
		//*******************************************************************************
		// Public - Methods
		//*******************************************************************************
		public override void Process()
		{
			GameSparksSender request = GameSparksApi.getSender(this.data);
			foreach(KeyValuePair<string, object> scriptVariable in this.scriptData)
			{
				request.addScriptData(scriptVariable.Key, scriptVariable.Value);
			}
			
			request.sendAsync(OnResult);
		}
		
		//*******************************************************************************
		// Protected - Methods
		//*******************************************************************************
		protected virtual void OnResult(CustomResponse response)
		{
			// An error reply passes its errors JSON to ProcessErrorResponse. Otherwise the reply's
			// JSONData dictionary goes to ProcessSuccessResponse and becomes the Success result.
			if(response.HasErrors)
			{
				this.ProcessErrorResponse(response.Errors.JSON);
			}
			else
			{
				this.ProcessSuccessResponse(response.JSONData);
			}
		}
	}
}
