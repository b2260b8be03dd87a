/*
 * ComputeMissingResources must run before the button is used, since it sets origin and
 * requieredGems. Start subscribes to the button and to the popup manager's Closed event. A click
 * with enough gems unsubscribes from Closed before closing, so only OnClick is raised; any other
 * close raises OnClose once.
 */
using DG.Core;
using DG.Model;

using UnityEngine;

namespace DG.UI
{
	/// <summary>
	/// "Not enough resources": shows the resources missing for a cost and their price in gems. Its button pays
	/// them with gems (the caller then resends its command with the conversion asked); short of gems, it offers to buy some.
	/// </summary>
	public class GemsPopupContentBehaviour : MonoBehaviour
	{
		public tk2dUIItem buyButton;
		public tk2dTextMesh textLbl;
		public tk2dTextMesh priceLbl;

		public event System.Action OnClick;
		public event System.Action OnClose;

		public int requieredGems;

		private string origin;

		void Start ()
		{
			buyButton.OnClick += ProcessClick;
			PopupManager.Instance.Closed += OnPopupClosed;
		}

		public void ComputeMissingResources (int[] cost, string origin)
		{
			this.origin = origin;
			UserModel userModel = DataManager.Instance.Get<UserModel>();
			string[] resourceKeys = DataManager.Instance.Get<ConfigModel>().AppConfig.resourceLocalizationKeys;

			// The total starts from the gems the cost asks for directly, then adds the gem price
			// of each other resource the player lacks.
			requieredGems = cost[(int)Resource.Diamond];
			string missing = string.Empty;
			// Each shortage counts: with a cost of 500 and 300 held, 200 is missing, so the gem
			// price of 200 is added and a text line for 200 of that resource is appended.
			for (int i = (int)Resource.Gold; i < cost.Length; i++)
			{
				int missingAmount = cost[i] - userModel.GetResource((Resource)i);
				if (missingAmount > 0)
				{
					requieredGems += Utils.Utils.ResourceToGems(missingAmount);
					missing += Utils.Utils.FormatPrice(missingAmount) + " " + Language.Get(resourceKeys[i]) + "\n";
				}
			}

			textLbl.text = missing;
			textLbl.maxChars = missing.Length;
			priceLbl.text = requieredGems.ToString();
			priceLbl.maxChars = priceLbl.text.Length;
		}

		private void ProcessClick ()
		{
			int gems = DataManager.Instance.Get<UserModel>().GetResource(Resource.Diamond);
			if (gems >= requieredGems)
			{
				PopupManager.Instance.Closed -= OnPopupClosed;
				PopupManager.Instance.Close();
				if (OnClick != null)
				{
					OnClick();
				}
			}
			else
			{
				GameObject popup = (GameObject)Instantiate(Resources.Load("Prefabs/Popups/BuyGemsContent"));
				popup.GetComponent<BuyGemsContentBehaviour>().Init(origin, requieredGems - gems);
				PopupManager.Instance.ShowPopup("LightPopup", PopupManager.PopupButton.Close, Language.Get("WF_POPUP_TITLE_5"), popup);
			}
		}

		/// <summary>
		/// Unsubscribing first means OnClose is raised once per popup.
		/// </summary>
		private void OnPopupClosed (object sender, System.EventArgs e)
		{
			PopupManager.Instance.Closed -= OnPopupClosed;
			if (OnClose != null)
			{
				OnClose();
			}
		}

		void OnDestroy ()
		{
			buyButton.OnClick -= ProcessClick;
			PopupManager.Instance.Closed -= OnPopupClosed;
		}
	}
}
