/*
 * Sends a GameSparks device authentication request that carries every scriptData entry as script
 * data. The reply is handled by the inherited OnResult.
 */
using System.Collections;
using System.Collections.Generic;
using GameSparks;
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace DG.Commands.Processors
{
	public class GameSparksDeviceAuthenticationProcessor : GameSparksProcessor
	{
		//*******************************************************************************
		// Constructor
		//*******************************************************************************
		public GameSparksDeviceAuthenticationProcessor() : base(string.Empty)
		{

		}
		
		/// <summary>
		/// Puts the game version and the device info into scriptData under GameVersion and
		/// DeviceInfos. The parameterless constructor leaves scriptData empty unless AddScriptData
		/// is called before Process.
		/// </summary>
		public GameSparksDeviceAuthenticationProcessor(string gameVersion, IDictionary<string, object> deviceInfos) : base(string.Empty)
		{
			this.AddScriptData("GameVersion", gameVersion);
			this.AddScriptData("DeviceInfos", deviceInfos);
		}
		
		//*******************************************************************************
		// Public - Methods
		//*******************************************************************************
		public override void Process()
		{
			GameSparksSender request = GameSparksApi.deviceAuthenticationRequest();
			// Entries in the data store are not sent by this request.
			foreach(KeyValuePair<string, object> scriptVariable in this.scriptData)
			{
				request.addScriptData(scriptVariable.Key, scriptVariable.Value);
			}
			
			request.sendAsync(OnResult);
		}
	}
}
