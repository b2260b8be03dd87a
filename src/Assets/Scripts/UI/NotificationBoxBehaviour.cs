using UnityEngine;

namespace DG.UI
{
	/// <summary>
	/// The badge on a button that counts what waits for the player; hidden when there is nothing.
	/// </summary>
	public class NotificationBoxBehaviour : MonoBehaviour
	{
		public tk2dTextMesh numberLabel;

		public void SetNumber(int number)
		{
			gameObject.SetActive(true);
			numberLabel.text = number.ToString();
			numberLabel.maxChars = numberLabel.text.Length;
		}

		public void Disable()
		{
			gameObject.SetActive(false);
		}
	}
}
