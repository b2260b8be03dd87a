using UnityEngine;

namespace DG.UI
{
	/// <summary>
	/// The frame of a popup (title, frame buttons and the content it holds), shown and hidden by the PopupManager.
	/// </summary>
	public class PopupBehavior : MonoBehaviour
	{
		public tk2dTextMesh titleTextMesh;

		public tk2dUIItem backButton;
		public tk2dUIItem okButton;
		public tk2dUIItem cancelButton;
		public tk2dUIItem closeButton;

		/// <summary>
		/// Where the content is dropped in the frame.
		/// </summary>
		public Transform contentAnchor;

		private GameObject content;

		public void Init(PopupManager.PopupButton buttons, string title, GameObject content, Color titleColor)
		{
			titleTextMesh.text = title;
			titleTextMesh.maxChars = title.Length;
			if (titleColor != default(Color))
			{
				titleTextMesh.color = titleColor;
			}

			EnableButtons(PopupManager.PopupButton.Close | PopupManager.PopupButton.Back | PopupManager.PopupButton.Ok | PopupManager.PopupButton.Cancel, false);

			this.content = content;
			if (content != null)
			{
				content.transform.parent = contentAnchor;
				content.transform.localPosition = Vector3.zero;
				content.SetActive(true);
			}
		}

		public void EnableButtons(PopupManager.PopupButton buttons, bool visible)
		{
			if ((buttons & PopupManager.PopupButton.Close) != 0)
			{
				closeButton.gameObject.SetActive(visible);
			}
			if ((buttons & PopupManager.PopupButton.Back) != 0)
			{
				backButton.gameObject.SetActive(visible);
			}
			if ((buttons & PopupManager.PopupButton.Ok) != 0)
			{
				okButton.gameObject.SetActive(visible);
			}
			if ((buttons & PopupManager.PopupButton.Cancel) != 0)
			{
				cancelButton.gameObject.SetActive(visible);
			}
		}

		/// <summary>
		/// Drops the content of the closed popup.
		/// </summary>
		public void ClearContent()
		{
			if (content != null)
			{
				Destroy(content);
				content = null;
			}
		}
	}
}
