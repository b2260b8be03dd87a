/*
 * Collects resources of one type; on success the parsed reply is kept on the public response field
 * and its resource array is written into the user model.
 */
using DG.Commands.Base;
using DG.Commands.Net;
using DG.Commands.Processors;
using DG.Core;
using DG.DataStructures;
using DG.Model;
using Zenrorel.Commands;
using Zenrorel.Core;
using Zenrorel.IO;


namespace DG.Commands.Net
{
	public class CollectResourcesCommand : GameSparksEventCommand
	{
		public int resourceId;
		/// <summary>
		/// Null until OnSuccess runs; afterwards code holding the command can read
		/// CollectedResources from it.
		/// </summary>
		public CollectResourcesResponse response;
		
		public CollectResourcesCommand(int resourceId) : base("CollectResourcesR")
		{
			this.resourceId = resourceId;
			AddNumberData("resourceId", resourceId);
		}
		
		protected override void OnSuccess(CommandResponse response) {
			CollectResourcesResponse result = StringSerializationAPI.Deserialize<CollectResourcesResponse>(response.OriginalData);
			// The explicit this. is needed because the parameter has the same name as the field.
			this.response = result;
			
			DataManager.Instance.Get<UserModel>().SetResources(result.Resources);
		}
	}



	public class CollectResourcesResponse
	{
		public CollectResourcesResponse()
		{ 
		}
	   
		public int[] Resources;
	    
		public int CollectedResources;
	}
}
