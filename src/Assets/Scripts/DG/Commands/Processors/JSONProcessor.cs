/*
 * Loads a TextAsset from the Data resources at the given path and reports the result
 * synchronously. The asset itself, unparsed, becomes the Success result; if the load returns null,
 * Error fires with the message Unknown path. Handlers must be attached before calling Process,
 * because the events fire during the call.
 */
using UnityEngine;
using DG.Data;

namespace DG.Commands.Processors
{
	public class JSONProcessor : BaseProcessor
	{
		//*******************************************************************************
		// Instance Variables
		//*******************************************************************************
		private string path;
		
		//*******************************************************************************
		// Constructor
		//*******************************************************************************
		public JSONProcessor(string path)
		{
			this.path = path;
		}
		
		//*******************************************************************************
		// Public - Methods
		//*******************************************************************************
		public override void Process()
		{
			TextAsset textAsset = DungeonGameResources.Load<TextAsset>(DungeonGameResources.ResourceType.Data, this.path);

			if(textAsset!=null)
			{
				this.OnSucess(textAsset);
			}
			else
			{
				this.OnError("Unknown path");
			}
		}
	}
}
