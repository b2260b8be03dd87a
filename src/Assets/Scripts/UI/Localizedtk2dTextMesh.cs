using UnityEngine;

namespace DG.UI
{
	/// <summary>
	/// Shows the text of a localization key on the text mesh beside it, again each time it is enabled (after a language switch).
	/// </summary>
	public class Localizedtk2dTextMesh : MonoBehaviour
	{
		private string key;

		public string keyValue
		{
			get { return key; }
			set
			{
				key = value;
				Localize();
			}
		}

		void OnEnable()
		{
			Localize();
		}

		private void Localize()
		{
			if (!string.IsNullOrEmpty(key))
			{
				tk2dTextMesh textMesh = GetComponent<tk2dTextMesh>();
				textMesh.text = Language.Get(key);
				textMesh.maxChars = textMesh.text.Length;
			}
		}
	}
}
