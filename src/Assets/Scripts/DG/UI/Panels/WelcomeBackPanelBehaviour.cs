using DG.Commands.Net;
using DG.Core;
using DG.DataStructures;

using UnityEngine;

using Zenrorel.IO;
using Zenrorel.Commands;

namespace DG.UI.Panels
{
	/// <summary>
	/// The welcome back panel: the title and text that the server holds for the player's language.
	/// </summary>
	public class WelcomeBackPanelBehaviour : DGBehaviour
	{
		public tk2dTextMesh titleLabel;
		public tk2dTextMesh contentLabel;

		public void SetData()
		{
			GetWelcomeBackPanelContentCommand command = new GetWelcomeBackPanelContentCommand(Language.CurrentLanguage().ToString(), OnContentLoaded, null);
			command.Execute();
		}

		private void OnContentLoaded(CommandResponse response)
		{
			WelcomeBackPanel panel = StringSerializationAPI.Deserialize<WelcomeBackPanel>(response.OriginalData);
			titleLabel.text = panel.Title;
			titleLabel.maxChars = titleLabel.text.Length;
			contentLabel.text = panel.Content;
			contentLabel.maxChars = contentLabel.text.Length;
		}
	}
}
