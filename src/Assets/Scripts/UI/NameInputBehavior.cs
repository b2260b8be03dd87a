using DG.Commands.Net;

using UnityEngine;

namespace DG.UI
{
	/// <summary>
	/// The player names himself: a non-empty name is sent to the server and the popup closes.
	/// </summary>
	public class NameInputBehavior : MonoBehaviour
	{
		public tk2dUITextInput nameInput;
		public tk2dUIItem okButton;

		public event System.Action OnComplete;

		void Start ()
		{
			okButton.OnClick += ProcessClick;
		}

		private void ProcessClick ()
		{
			string displayName = nameInput.Text.Trim();
			if (displayName.Length == 0)
			{
				return;
			}

			ChangeUserDetailsCommand command = new ChangeUserDetailsCommand(displayName);
			command.Execute();

			if (OnComplete != null)
			{
				OnComplete();
			}
			PopupManager.Instance.Close();
		}

		void OnDestroy ()
		{
			okButton.OnClick -= ProcessClick;
		}
	}
}
