using Holoville.HOTween;

using UnityEngine;

namespace DG.UI
{
	/// <summary>
	/// The advisor girl with a speech bubble. A tap on it raises OnClick and sends her away.
	/// </summary>
	public class GirlInfoPanelBehaviour : MonoBehaviour
	{
		public tk2dSprite girlSprite;
		public Transform bubble;
		public tk2dTextMesh textLabel;
		public tk2dSprite houseIcon;
		public tk2dUIItem button;

		public event System.Action OnClick;

		/// <summary>
		/// Shows the text with the girl in the given pose; the bubble pops up when animated.
		/// </summary>
		public void Init (string text, int pose, bool animated)
		{
			textLabel.text = text;
			textLabel.maxChars = text.Length;
			girlSprite.SetSprite("girl_" + pose);
			houseIcon.gameObject.SetActive(false);
			button.OnClick += ProcessClick;

			if (animated)
			{
				bubble.localScale = new Vector3(0f, 0f, 1f);
				HOTween.To(bubble, 0.3f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)).Ease(EaseType.EaseOutSine));
			}
		}

		public void InitWithoutAnims (string text, int pose)
		{
			Init(text, pose, false);
		}

		/// <summary>
		/// Shows the text with the emblem of the house the player just claimed.
		/// </summary>
		public void InitWithHouseClaimed (string text, int houseId, int pose)
		{
			Init(text, pose, true);
			houseIcon.gameObject.SetActive(true);
			houseIcon.SetSprite("house_" + houseId);
		}

		private void ProcessClick ()
		{
			if (OnClick != null)
			{
				OnClick();
			}
			Destroy(gameObject);
		}

		void OnDestroy ()
		{
			HOTween.Kill(bubble);
			button.OnClick -= ProcessClick;
		}
	}
}
