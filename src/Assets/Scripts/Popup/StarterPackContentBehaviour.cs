/*
 * Runs a starter-pack offer popup, and Init must be called before any button works. Init
 * subscribes to the two buttons and the shop's purchase-success event, reads the shop's starter
 * pack and fills the price, bonus, gem and message labels. OK logs analytics, asks the shop to buy
 * the pack and raises OnClick. Closing either calls PopupHelper.DisplayOfferPopup with the same
 * trigger, while isFirstTime is still true, or deactivates the offer on the user model and closes
 * the popup. OnDestroy removes each subscription and clears listeners.
 */
using System;
using UnityEngine;
using Zenrorel.Core;
using DG.Core;
using DG.Shop;
using DG.Model;
using DG.Stats;
using DG.VO;
using DG.Utils;
using DG.Gameplay;


namespace DG.UI
{
	public class StarterPackContentBehaviour : MonoBehaviour
	{
		public tk2dUIItem okButton;
		public tk2dUIItem closeButton;
		public tk2dTextMesh textLbl;
		public tk2dTextMesh priceLbl;
		public tk2dTextMesh bonusLbl;
		public tk2dTextMesh gemsLbl;
		
		private ShopItem starterPack;
		/// <summary>
		/// Selects the message text, the analytics label and which close path runs; a successful
		/// purchase sets it false.
		/// </summary>
		private bool isFirstTime;

		private OfferTrigger trigger;
		private Offer offer;
	
		public event Action OnClick;
		public event Action OnClose;

		public void Init(OfferTrigger trigger, bool isFirstTime, Offer offer)
		{
			AnalyticsManager.i.LogStarterPack(AnalyticsManagerEvents.CITY_Open_StarterPackPopUp, trigger.ToString(), string.Empty);
			closeButton.OnClick += OnCloseClicked;
			okButton.OnClick += OnClicked;
			Singleton<ShopManager>.Instance.PurchaseSuccess += OnPurchaseSucess;
			this.isFirstTime = isFirstTime;
			this.trigger = trigger;
			this.offer = offer;
			starterPack = Singleton<ShopManager>.Instance.StarterPack;
			priceLbl.text = string.Format(Language.Get("WF_OS_IAP_3"), starterPack.Price);
			bonusLbl.text = starterPack.Bonus + "%";
			gemsLbl.text = starterPack.Amount.ToString();

			if (isFirstTime)
			{
				textLbl.text = Language.Get("WF_POPUP_CONTENT_26");
			}
			else
			{
				// The later showing uses red text with a different message key.
				textLbl.color = Color.red;
				textLbl.text = Language.Get("WF_POPUP_CONTENT_25");
			}
		}

		void OnPurchaseSucess()
		{
			Debug.Log(this + " OnPurchaseSucess");
			// Cleared before closing so OnCloseClicked deactivates the offer and closes, instead
			// of displaying the offer popup again.
			isFirstTime = false;
			OnCloseClicked();
		}
		
		void OnClicked()
		{
			if (isFirstTime)
			{
				AnalyticsManager.i.LogStarterPack(AnalyticsManagerEvents.CITY_Validate_StarterPackPopUp, trigger.ToString(), "StarterPack");
			}
			else
			{
				AnalyticsManager.i.LogStarterPack(AnalyticsManagerEvents.CITY_Validate_StarterPackPopUp, trigger.ToString(), "Warning");
			}
			Singleton<ShopManager>.Instance.Buy(starterPack.PackId);

			if(OnClick != null)
				OnClick();
		}

		void OnCloseClicked()
		{
			Debug.Log(this + " isFirstTime: " + isFirstTime);
			if (isFirstTime)
			{
				PopupHelper.DisplayOfferPopup(trigger, false);
			}
			else
			{
				Debug.Log(this + " Closing");
				Singleton<DataManager>.Instance.Get<UserModel>().ActiveOffer(offer, false);
				Singleton<PopupManager>.Instance.CloseButtonClicked();
			}

			if(OnClose != null)
				OnClose();
		}

		void OnDestroy()
		{
			Singleton<ShopManager>.Instance.PurchaseSuccess -= OnPurchaseSucess;
			okButton.OnClick -= OnClicked;
			closeButton.OnClick -= OnCloseClicked;
			OnClick = null;
			OnClose = null;
		}
	}
}
