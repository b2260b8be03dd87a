/*
 * Runs Google Play in-app purchases for the shop. Init takes the pack items from the category-0
 * ShopVO, registers their pack ids with AndroidInAppPurchaseManager and subscribes to its events
 * before opening the store connection. Once billing connects, product details are fetched and
 * written back into the shop items as display prices. Buy records the requested amount and starts
 * a purchase, and its result arrives in OnProductPurchased: a success is logged, sent to the
 * server through GooglePlayBuyPackCommand and then consumed.
 */
using System;
using Zenrorel.Core;
using DG.Commands;
using DG.Core;
using DG.Model;
using DG.Stats;
using DG.VO;
using DG.Utils;
using DG.Commands.Net;

namespace DG.Shop
{
	public class ShopManager: Singleton<ShopManager>
	{
		/// <summary>
		/// Raised through OnPurchaseSuccess after a Google Play purchase is handed to the server
		/// command, and again when OnBuyGemsCommandComplete credits diamonds.
		/// </summary>
		public event Action PurchaseSuccess;
	
		/// <summary>
		/// Guards Init so that product registration and listener subscriptions happen only once;
		/// set at the end of Init and again when product details load.
		/// </summary>
		bool isShopReady;
		
		private  int IAPIndex = 100;
		
		/// <summary>
		/// Amount of the item chosen in Buy; it is only reported to analytics and is cleared by
		/// OnBuyGemsCommandComplete.
		/// </summary>
		int amountToBuy;
		string selectedId;
		
		public ShopManager()
		{
		}
		
		void Awake()
		{
			// Keeps this object alive across Unity scene loads so the billing listeners registered
			// in Init stay attached.
			DontDestroyOnLoad(this);
		}
	
		void OnPurchaseSuccess()
		{
			if (PurchaseSuccess != null)
				PurchaseSuccess();
		}
	
		public void Init()
		{
			if(!isShopReady)
			{
				Logger.Log("Init Shop");
				// inits purchases
				ShopItem[] shopItems = null;
				var shopVOs = DataManager.Instance.Get<GameModel>().Get<ShopVO>();
                foreach (var item in shopVOs)
                {
                    var shopVO = (ShopVO) item.Value;
				    if (shopVO.Category == 0)
				    {
				        shopItems = shopVO.Items;
				        break;
				    }
				}
				
				// If several items are flagged, the last one wins; with none flagged, StarterPack
				// keeps its previous value.
				foreach(ShopItem item in shopItems)
				{
					if (item.IsStarterPack)
						StarterPack = item;
				}
				
				// Only items with a PackId are registered as store products, and this happens
				// before loadStore opens the connection.
				foreach(ShopItem item in shopItems)
				{
					if (item.PackId != null)
						AndroidInAppPurchaseManager.instance.addProduct(item.PackId);
				}		

				AndroidInAppPurchaseManager.instance.addEventListener("on_product_purchased", OnProductPurchased);
				AndroidInAppPurchaseManager.instance.addEventListener("on_product_consumed", OnProductConsumed);
				//Event Use to confirm that the connection to Google Play Store is successfully inited
				AndroidInAppPurchaseManager.instance.addEventListener("on_billing_setup_finished", OnBillingConnected);	
		        AndroidInAppPurchaseManager.instance.loadStore("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
				isShopReady = true;
			}
		}
	
		void OnProductConsumed(UnionAssets.FLE.CEvent e)
		{
			BillingResult result = e.data as BillingResult;
	
			if(result.isSuccess) 
			{
				Logger.Log("Consume Succeful :"+result.purchase.SKU);
			} 
			else if(result.isFailure)
			{
				Logger.Log(this + " " + result.message);
			}
		}

		void OnProductPurchased(UnionAssets.FLE.CEvent e)
		{
			// Buy clears this flag before opening the purchase flow, and any purchase result sets
			// it back here.
			GameManager.Instance.shouldGameReloadOnResume = true;
			BillingResult result = e.data as BillingResult;
			string itemCode = "Unknown";
			 
			if (result.purchase != null && result.purchase.SKU != null)
			{
				itemCode = result.purchase.SKU;
			}

			if (result.isSuccess) 
			{
				AnalyticsManager.i.LogIAP(AnalyticsManagerEvents.IAP_Payment_Succeed, itemCode, amountToBuy.ToString(), string.Empty);
				
				DataManager.Instance.Get<UserModel>().HasBoughtAPack = true;
				GameManager.Instance.ShowRateMe();
				
				// The server command runs before consume, so the signature and receipt are sent
				// while the product is still owned; consuming then lets the same pack be bought
				// again and triggers OnProductConsumed.
				OnProcessingPurchasedProduct(result.purchase);
				AndroidInAppPurchaseManager.instance.consume(result.purchase.SKU);
			} 
			else if(result.isFailure)
			{
				Logger.Log(this + " " + result.message);				

                AnalyticsManager.i.LogIAP(AnalyticsManagerEvents.IAP_Payment_Fail, itemCode, amountToBuy.ToString(), result.message);
			}
			Logger.Log("Purchased Response: " + result.response + " " + result.message);
		}

		void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase)
		{
			Logger.Log("OnProcessingPurchasedProduct " + purchase.SKU);
			
			// Passes the Google Play signature and the original receipt JSON to the server
			// command, which is executed at once.
			GooglePlayBuyPackCommand command = new GooglePlayBuyPackCommand(purchase.signature, purchase.originalJson);
			command.Execute();
			
			SoundManager.i.PlaySound(SoundManager.i.sfx_mine_gem_02);
			OnPurchaseSuccess();
			DG.Core.DataManager.Instance.Get<DG.Model.UserModel>().IsPayingUser = true;
		}
	
		void OnBillingConnected(UnionAssets.FLE.CEvent e)
		{
			BillingResult result = e.data as BillingResult;
			// The listener removes itself so later setup events do not rerun product retrieval.
			AndroidInAppPurchaseManager.instance.removeEventListener("on_billing_setup_finished", OnBillingConnected);
	
			if(result.isSuccess) 
			{
				AndroidInAppPurchaseManager.instance.addEventListener("on_retrieve_produc_finished", OnRetriveProductsFinised);	
				AndroidInAppPurchaseManager.instance.retrieveProducDetails();
			}
			Logger.Log("Connection Responce: " + result.response + " " + result.message);	
		}
	
		void OnRetriveProductsFinised(UnionAssets.FLE.CEvent e)
		{
			BillingResult result = e.data as BillingResult;
			AndroidInAppPurchaseManager.instance.removeEventListener("on_retrieve_produc_finished", OnRetriveProductsFinised);
			Logger.Log("OnRetriveProductsFinised " + e.name);
	
			if(result.isSuccess) 
			{
				Logger.Log("OnRetriveProductsFinised Success");
				isShopReady = true;
				// Items come from the ShopVO stored under IAPIndex, not from the category-0 scan
				// that Init and Buy use.
				ShopItem[] shopItems = DataManager.Instance.Get<GameModel>().Get<ShopVO>(IAPIndex).Items;
				foreach(GoogleProductTemplate p in AndroidInAppPurchaseManager.instance.inventory.products)
				{
					Logger.Log("OnRetriveProductsFinised : "+p.title+" "+p.priceAmountMicros); 
					for (int i = 0; i < shopItems.Length; i++) 
					{				
						if(p != null && p.title!=null && p.price!=null && p.SKU == shopItems[i].PackId)
						{					
							Logger.Log("OnRetriveProductsFinised : "+shopItems[i].Name + " " + p.title);
							// priceAmountMicros counts millionths of the currency unit: "1990000"
							// gives 1.99, so Price becomes, for example, "USD 1.99".
							float price = long.Parse(p.priceAmountMicros) / 1000000.0f;
							shopItems[i].Price = p.priceCurrencyCode + " " + price;
							
							// A product that is still owned when details load is consumed so it
							// can be bought again.
							if (AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(shopItems[i].PackId))
							{
								Logger.Log("Consume: " + shopItems[i].PackId);
								AndroidInAppPurchaseManager.instance.consume(shopItems[i].PackId);
							}
						}
					}
				}
			} 
			else 
			{
				Logger.Log("OnRetriveProductsFinised Failure :"+result.message);
			}
		}
	
		public void Buy(string id)
		{
			UnityEngine.Debug.Log("Buy Item " + id);

			this.selectedId = id;
			GameManager.Instance.shouldGameReloadOnResume = false;
			
			ShopItem[] shopItems = null;
            var shopVOs = DataManager.Instance.Get<GameModel>().Get<ShopVO>();
            foreach (var item in shopVOs)
            {
                var shopVO = (ShopVO)item.Value;
                if (shopVO.Category == 0)
                {
                    shopItems = shopVO.Items;
                    break;
                }
            }
			for (int i = 0; i < shopItems.Length; i++) 
			{
				if (shopItems [i].PackId == id) {
					this.amountToBuy = shopItems [i].Amount;
					break;
				}
			}

			AnalyticsManager.i.LogIAP(AnalyticsManagerEvents.IAP_Payment_Request, id, amountToBuy.ToString(), string.Empty);
			AndroidInAppPurchaseManager.instance.purchase(id);
		}
		
		public void OnBuyGemsCommandComplete(int value)
		{
			DataManager.Instance.Get<UserModel>().UpdateResource(Resource.Diamond, value);
			amountToBuy = 0;
			
			OnPurchaseSuccess();
			SoundManager.i.PlaySound(SoundManager.i.sfx_mine_gem_02);
			DataManager.Instance.Get<UserModel>().HasBoughtAPack = true;
			GameManager.Instance.ShowRateMe();
		}

		public ShopItem StarterPack { get; private set; }
	}
}
