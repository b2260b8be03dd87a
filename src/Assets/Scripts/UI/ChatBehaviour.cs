/*
 * Shows a chat window holding a global and a house message list. OnOpenClick toggles the window
 * and refuses to open it when the game config disables chat. Otherwise it asks the server for the
 * history, whose callback replaces both lists. The tab buttons flip isHouse, and sending issues a
 * command and appends the message locally. Each of these redraws the label from the selected list.
 */
using System.Collections.Generic;

using DG.Commands.Net;
using DG.Core;
using DG.DataStructures;
using DG.Model;

using UnityEngine;

using Zenrorel.Commands;
using Zenrorel.IO;

namespace DG.UI
{
	/// <summary>
	/// The chat window of the HUD: the last messages of everyone or of the player's house, and a line to send one.
	/// </summary>
	public class ChatBehaviour : MonoBehaviour
	{
		public GameObject window;
		public tk2dTextMesh messagesLabel;
		public tk2dUITextInput messageInput;
		public tk2dUIItem sendButton;
		public tk2dUIItem globalButton;
		public tk2dUIItem houseButton;

		/// <summary>
		/// Replaced whole by every history load, so the locally added copies give way to the
		/// server's lists on the next open.
		/// </summary>
		private List<ChatMessageVO> globalMessages = new List<ChatMessageVO>();
		private List<ChatMessageVO> houseMessages = new List<ChatMessageVO>();
		private bool isHouse;

		void Start ()
		{
			window.SetActive(false);
			sendButton.OnClick += OnSendClick;
			globalButton.OnClick += OnGlobalClick;
			houseButton.OnClick += OnHouseClick;
		}

		/// <summary>
		/// Opens the window with the history the server keeps, or closes it.
		/// </summary>
		public void OnOpenClick ()
		{
			// Closing is checked first so an open window can always be closed, even if chat gets
			// disabled.
			if (window.activeSelf)
			{
				window.SetActive(false);
				return;
			}

			if (!DataManager.Instance.Get<ConfigModel>().GameConfig.EnableChat)
			{
				DataManager.Instance.Get<GameModel>().DisplayMessage(Language.Get("WF_PANEL_CONTENT_4"), SystemMessageType.Negative);
				return;
			}

			window.SetActive(true);
			GetChatHistoryCommand command = new GetChatHistoryCommand(OnHistoryLoaded, null);
			command.Execute();
		}

		private void OnHistoryLoaded (CommandResponse response)
		{
			ChatHistory history = StringSerializationAPI.Deserialize<ChatHistory>(response.OriginalData);
			// A null array from the server becomes an empty list, so ShowMessages never iterates
			// null.
			globalMessages = new List<ChatMessageVO>(history.GlobalMessages ?? new ChatMessageVO[0]);
			houseMessages = new List<ChatMessageVO>(history.HouseMessages ?? new ChatMessageVO[0]);
			ShowMessages();
		}

		private void OnGlobalClick ()
		{
			isHouse = false;
			ShowMessages();
		}

		private void OnHouseClick ()
		{
			isHouse = true;
			ShowMessages();
		}

		private void OnSendClick ()
		{
			string message = messageInput.Text.Trim();
			if (message.Length == 0)
			{
				return;
			}

			UserModel userModel = DataManager.Instance.Get<UserModel>();
			// The open tab's isHouse flag goes with the message, and the local copy below goes
			// into that same tab's list.
			SendChatMessageCommand command = new SendChatMessageCommand(userModel.DisplayName, userModel.HouseId, message, isHouse);
			command.Execute();

			ChatMessageVO sent = new ChatMessageVO();
			sent.PlayerName = userModel.DisplayName;
			sent.Message = message;
			(isHouse ? houseMessages : globalMessages).Add(sent);

			messageInput.Text = string.Empty;
			ShowMessages();
		}

		private void ShowMessages ()
		{
			string text = string.Empty;
			foreach (ChatMessageVO message in (isHouse ? houseMessages : globalMessages))
			{
				// Each message becomes "name: text" plus a newline, so two messages give two
				// lines, the last ending in a newline.
				text += message.PlayerName + ": " + message.Message + "\n";
			}
			messagesLabel.text = text;
			// maxChars is raised to the text's length so the mesh can draw all of it.
			messagesLabel.maxChars = text.Length;
		}

		void OnDestroy ()
		{
			sendButton.OnClick -= OnSendClick;
			globalButton.OnClick -= OnGlobalClick;
			houseButton.OnClick -= OnHouseClick;
		}
	}
}
