/*
 * Authenticates the device with GameSparks, sending device id, OS, game version and a dictionary
 * of hardware details. The reply is parsed into DeviceAuthenticationCommandResult, copied into
 * ServerModel and GameManager, then checked in a fixed order that shows a blocking popup, loads
 * the cycle complete scene, logs an error, or marks authentication as successful. Each of the four
 * popup methods here disconnects from GameSparks first and registers a close handler that reloads
 * through PreLoading or opens a store page. Any error shows the maintenance popup.
 */
using System;
using System.Collections.Generic;

using DG.Commands.Base;
using DG.Commands.Net;
using DG.Commands.Processors;
using DG.Core;
using DG.DataStructures;
using DG.Model;
using DG.UI;
using DG.Utils;
using DG.VO;
using GameSparks;
using GameSparks.Core;
using Zenrorel.Commands;
using Zenrorel.Core;
using Zenrorel.Net;

using UnityEngine;
using UnionAssets.FLE;

using EventHandler = System.EventHandler;
using Zenrorel.IO;


namespace DG.Commands.Net
{
	/// <summary>
	/// Reply shape for device authentication; its flags drive the branch chain in OnSuccess.
	/// </summary>
	public class DeviceAuthenticationCommandResult
	{
		public DeviceAuthenticationCommandResult()
		{ 	
		}
		
		public String Type { get; set; }
		
		public String Environment { get; set; }
		
		public bool IsCycle { get; set; }
		
		/// <summary>
		/// When IsCycle is true and this is false, OnSuccess logs an error and authentication stays
		/// unsuccessful.
		/// </summary>
		public bool IsCycleInitialized { get; set; }	
		
		public int UTCTime { get; set; }
		
		public ServerCycleVO Cycle { get; set; }
		
		public ServerCycleVO LastCycle { get; set; }
		
		public int EndTime { get; set; }
		
		public bool IsMaintenance { get; set; }
		
		public bool IsUpdateNeeded { get; set; }
		
		public bool IsAttacked { get; set; }
		
		public bool IsAlreadyConnected { get; set; }
		
		public bool IsCycleProcessing { get; set; }
		
		/// <summary>
		/// Only looked at when IsCycle is true.
		/// </summary>
		public bool PreventConnectionToCycle { get; set; }
		
		/// <summary>
		/// Copied to GameManager.Instance.RetryConnection whatever branch is taken afterwards.
		/// </summary>
		public bool Retry { get; set; }

		public String DeviceOS { get; set; }

		public String DeviceId { get; set; }
	}


	public class DeviceAuthenticationCommand : GameSparksDeviceAuthenticationCommand
	{
		public DeviceAuthenticationCommand(string deviceId, string deviceOS) : base("DeviceAuthenticationRequest")
		{
			SetData(deviceId, deviceOS);
		}
		
		public DeviceAuthenticationCommand(string deviceId, string deviceOS, CommandSuccessHandler successHandler, CommandErrorHandler errorHandler) : base("DeviceAuthenticationRequest", successHandler, errorHandler)
		{
			SetData(deviceId, deviceOS);
		}
		
		private void SetData(string deviceId, string deviceOS)
		{		
			// The script data carries GameVersion from VersionNumber.Number and nests the hardware
			// dictionary as one object under DeviceInfos.
			AddDeviceId(deviceId);
			AddDeviceOS(deviceOS);
			AddScriptData(new ServerRequestData()
					.AddString("GameVersion", VersionNumber.Number)
					.AddObject("DeviceInfos", new ServerRequestData(GetDeviceInfos())));
		}
		
		/// <summary>
		/// Collects Unity SystemInfo values under fixed keys; the values keep their own types
		/// (strings, ints, bools, enums) in the object dictionary. Each key is a distinct literal,
		/// so Add never meets a duplicate.
		/// </summary>
		private IDictionary<string, object> GetDeviceInfos()
		{
			IDictionary<string, object> deviceInfos = new Dictionary<string, object>();
			
			deviceInfos.Add("DeviceModel", SystemInfo.deviceModel);
			deviceInfos.Add("DeviceName", SystemInfo.deviceName);
			deviceInfos.Add("DeviceType", SystemInfo.deviceType);
			deviceInfos.Add("DeviceUniqueIdentifier", SystemInfo.deviceUniqueIdentifier);
			deviceInfos.Add("GraphicsDeviceID", SystemInfo.graphicsDeviceID);
			deviceInfos.Add("GraphicsDeviceName", SystemInfo.graphicsDeviceName);
			deviceInfos.Add("GraphicsDeviceVendor", SystemInfo.graphicsDeviceVendor);
			deviceInfos.Add("GraphicsDeviceVendorID", SystemInfo.graphicsDeviceVendorID);
			deviceInfos.Add("GraphicsDeviceVersion", SystemInfo.graphicsDeviceVersion);
			deviceInfos.Add("GraphicsMemorySize", SystemInfo.graphicsMemorySize);
			deviceInfos.Add("GraphicsMultiThreaded", SystemInfo.graphicsMultiThreaded);
			deviceInfos.Add("GraphicsShaderLevel", SystemInfo.graphicsShaderLevel);
			deviceInfos.Add("MaxTextureSize", SystemInfo.maxTextureSize);
			deviceInfos.Add("NpotSupport", SystemInfo.npotSupport);
			deviceInfos.Add("OperatingSystem", SystemInfo.operatingSystem);
			deviceInfos.Add("ProcessorCount", SystemInfo.processorCount);
			deviceInfos.Add("ProcessorType", SystemInfo.processorType);
			deviceInfos.Add("SupportedRenderTargetCount", SystemInfo.supportedRenderTargetCount);
			deviceInfos.Add("Supports3DTextures", SystemInfo.supports3DTextures);
			deviceInfos.Add("SupportsAccelerometer", SystemInfo.supportsAccelerometer);
			deviceInfos.Add("SupportsComputeShaders", SystemInfo.supportsComputeShaders);
			deviceInfos.Add("SupportsGyroscope", SystemInfo.supportsGyroscope);
			deviceInfos.Add("SupportsImageEffects", SystemInfo.supportsImageEffects);
			deviceInfos.Add("SupportsInstancing", SystemInfo.supportsInstancing);
			deviceInfos.Add("SupportsLocationService", SystemInfo.supportsLocationService);
			deviceInfos.Add("SupportsRenderTextures", SystemInfo.supportsRenderTextures);
			deviceInfos.Add("SupportsRenderToCubemap", SystemInfo.supportsRenderToCubemap);
			deviceInfos.Add("SupportsShadows", SystemInfo.supportsShadows);
			deviceInfos.Add("SupportsSparseTextures", SystemInfo.supportsSparseTextures);
			deviceInfos.Add("SupportsStencil", SystemInfo.supportsStencil);
			deviceInfos.Add("SupportsVibration", SystemInfo.supportsVibration);
			deviceInfos.Add("SystemMemorySize", SystemInfo.systemMemorySize);
			
			return deviceInfos;
		}
			
		protected override void OnSuccess(CommandResponse response)
		{	
			DeviceAuthenticationCommandResult result = StringSerializationAPI.Deserialize<DeviceAuthenticationCommandResult>(response.OriginalData);
			
			// Server fields are copied before any check, so ServerModel is updated even when a
			// popup follows.
			ServerModel serverModel = DataManager.Instance.Get<ServerModel>();
			serverModel.Type = result.Type;
			serverModel.Environment = result.Environment;
			serverModel.UTCTime = result.UTCTime;
			serverModel.IsCycle = result.IsCycle;
			serverModel.IsCycleInitialized = result.IsCycleInitialized;
			serverModel.Cycle = result.Cycle;
			serverModel.LastCycle = result.LastCycle;
			
			GameManager.Instance.RetryConnection = result.Retry;
			
			GameManager.Instance.DeviceOS = result.DeviceOS;
			GameManager.Instance.DeviceId = result.DeviceId;
			
			// Reset to false first; only the final else sets it to true, so every other branch
			// leaves it false.
			GameManager.Instance.AuthSucess = false;
			
			// Order decides which outcome wins: maintenance, then update, then the cycle checks,
			// then attacked, then already connected. E.g. a reply with IsMaintenance and
			// IsAttacked both true shows only the maintenance popup.
			if (result.IsMaintenance)
			{
				ShowMaintenancePopup();
			}
			else if (result.IsUpdateNeeded)
			{
				ShowNeedUpdatePopup();
			}
			else if (serverModel.IsCycle && !result.IsCycleInitialized)
			{
				UnityEngine.Debug.LogError("Cycle Not Initialized !");
			}
			else if (serverModel.IsCycle && result.IsCycleProcessing) {
				LoadScene("DungeonParkCycleComplete");
			} 
			else if (serverModel.IsCycle && result.PreventConnectionToCycle)
			{
				PopupHelper.DisplayPreventCycleConnectionPopup();
			} 
			else if (result.IsAttacked)
			{
				ShowAttackedPopup();
			} 
			else if (result.IsAlreadyConnected)
			{
				ShowAlreadyConnectedPopup();
			}
			else
			{
				GameManager.Instance.AuthSucess = true;
			}
		}
		
		/// <summary>
		/// Any error string leads to the maintenance popup and its reload.
		/// </summary>
		protected override void OnError(string error)
		{
			ShowMaintenancePopup();
		}
		
		/// <summary>
		/// Disconnects before showing the native message; the close handler is attached to its
		/// "complete" event.
		/// </summary>
		private void ShowAttackedPopup()
		{
			GameSparksApi.disconnect();

			AndroidMessage message = AndroidMessage.Create(Language.Get("WF_POPUP_TITLE_15"), Language.Get("WF_POPUP_CONTENT_15"), Language.Get("WF_GENERAL_BUTTON_43"));
			message.addEventListener("complete", new DataEventHandlerFunction(OnRetryClose));
		}

		/// <summary>
		/// Close handler for the attacked popup: removes its listener from the dispatcher, then
		/// reloads through PreLoading.Reload.
		/// </summary>
		void OnRetryClose(CEvent e) {
			e.dispatcher.removeEventListener("complete", new DataEventHandlerFunction(OnRetryClose));
			PreLoading.Reload();
		}

		/// <summary>
		/// Overload for PopupManager's OkClicked event; it unsubscribes itself before reloading so
		/// later clicks do not call it again.
		/// </summary>
		void OnRetryClose (object sender, EventArgs args)
		{	
			PopupManager.Instance.OkClicked -= OnRetryClose;		
			PreLoading.Reload();
		}
		
		private void ShowMaintenancePopup()
		{
			GameSparksApi.disconnect();

			AndroidMessage message = AndroidMessage.Create(Language.Get("WF_OS_MAINTENANCE_1"), Language.Get("WF_OS_MAINTENANCE_2"), Language.Get("WF_GENERAL_BUTTON_51"));
			message.addEventListener("complete", new DataEventHandlerFunction(OnMaintenanceClose));
		}
		
		void OnMaintenanceClose(CEvent e) {
			e.dispatcher.removeEventListener("complete", new DataEventHandlerFunction(OnMaintenanceClose));
			PreLoading.Reload();
		}
		
		void OnMaintenanceClose (object sender, EventArgs args)
		{	
			PopupManager.Instance.OkClicked -= OnMaintenanceClose;		
			PreLoading.Reload();
		}
			
		private void ShowNeedUpdatePopup()
		{
			GameSparksApi.disconnect();	

			DG.Utils.Logger.Log("ShowNeedUpdatePopup");

			AndroidMessage message = AndroidMessage.Create(Language.Get("WF_OS_UPDATE_1"), Language.Get("WF_OS_UPDATE_2"), Language.Get("WF_GENERAL_BUTTON_45"));
			message.addEventListener("complete", new DataEventHandlerFunction(OnNeedUpdateClose));
		}
		
		/// <summary>
		/// Unlike the other "complete" handlers, this one opens the store page instead of
		/// reloading.
		/// </summary>
		void OnNeedUpdateClose(CEvent e) {
			e.dispatcher.removeEventListener("complete", new DataEventHandlerFunction(OnNeedUpdateClose));
			DG.Utils.Utils.OpenURL("https://play.google.com/store/apps/details?id=com.zenrorel.strategy.winterforts");
		}
		
		/// <summary>
		/// The OkClicked overload reloads rather than opening the store.
		/// </summary>
		void OnNeedUpdateClose (object sender, EventArgs args)
		{	
			PopupManager.Instance.OkClicked -= OnNeedUpdateClose;		
			PreLoading.Reload();
		}
		
		private void ShowAlreadyConnectedPopup()
		{
			GameSparksApi.disconnect();

			AndroidMessage message = AndroidMessage.Create(Language.Get("WF_OS_CONNECTION_6"), Language.Get("WF_OS_CONNECTION_7"), Language.Get("WF_GENERAL_BUTTON_47"));
			message.addEventListener("complete", new DataEventHandlerFunction(OnAlreadyConnectedClose));
		}
		
		void OnAlreadyConnectedClose(CEvent e) {
			e.dispatcher.removeEventListener("complete", new DataEventHandlerFunction(OnAlreadyConnectedClose));
			PreLoading.Reload();
		}

		void OnAlreadyConnectedClose (object sender, EventArgs args)
		{	
			PopupManager.Instance.OkClicked -= OnAlreadyConnectedClose;		
			PreLoading.Reload();
		}

		/// <summary>
		/// Stores the target scene name on GameManager before loading the intermediate scene by
		/// name, so the value is in place when that load begins.
		/// </summary>
		void LoadScene(string scene) {
			GameManager.Instance.NextSceneToLoad = scene;
			Application.LoadLevel("DungeonParkCleanScene");
		}
	}
}
