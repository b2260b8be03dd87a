/*
 * Builds a button for each in-app purchase pack from the shop data and lays the buttons out in a
 * row. A click buys the pack that its button maps to, and a successful purchase closes the popup.
 * Init has to run before any click, because it fills the button-to-pack map that both the click
 * handler and OnDestroy read.
 */
using System.Collections.Generic;

using DG.Core;
using DG.Data;
using DG.Model;
using DG.Shop;
using DG.View.ButtonBehaviour;
using DG.VO;

using UnityEngine;

namespace DG.UI.Panels
{
	/// <summary>
	/// The treasure: the gem packs of the in-app purchase shop. A pack bought through the store closes the panel.
	/// </summary>
	public class TreasuresPanelBehaviour : DGBehaviour
	{
		public Transform content;

		/// <summary>
		/// Maps each pack button to its pack, so one click handler can serve every button.
		/// </summary>
		private Dictionary<tk2dUIItem, ShopItem> packsByButton;

		public void Init()
		{
			ShopManager.Instance.Init();
			ShopManager.Instance.PurchaseSuccess += OnPurchaseSuccess;

			ConfigModel configModel = DataManager.Instance.Get<ConfigModel>();
			GameObject itemPrefab = DungeonGameResources.Load<GameObject>(DungeonGameResources.ResourceType.Shop, "ShopItemButton");
			packsByButton = new Dictionary<tk2dUIItem, ShopItem>();

			// Counts only the packs that get a button, so skipped packs leave no gap: the third
			// shown pack sits at ShopItemButtonStartX + 2 * ShopItemButtonSpacingX.
			int index = 0;
			foreach (KeyValuePair<int, IItemVO> pair in DataManager.Instance.Get<GameModel>().Get<ShopVO>())
			{
				ShopVO shopVO = (ShopVO)pair.Value;
				if (shopVO.Category != (int)ShopCategory.InAppPurchase)
				{
					continue;
				}
				foreach (ShopItem pack in shopVO.Items)
				{
					// Hidden packs and starter packs get no button.
					if (pack.HideInShop || pack.IsStarterPack)
					{
						continue;
					}
					GameObject shopItem = (GameObject)Instantiate(itemPrefab);
					shopItem.transform.parent = content;
					shopItem.transform.localPosition = new Vector3(configModel.AppConfig.ShopItemButtonStartX + configModel.AppConfig.ShopItemButtonSpacingX * index, configModel.AppConfig.ShopItemButtonY, -1.0f);

					ShopItemButtonBehaviour buttonBehaviour = shopItem.GetComponentInChildren<ShopItemButtonBehaviour>();
					buttonBehaviour.shopItemData = pack;
					buttonBehaviour.Init();
					buttonBehaviour.button.OnClickUIItem += OnPackClicked;
					packsByButton.Add(buttonBehaviour.button, pack);
					index++;
				}
			}

			// Runs after the buttons are created, so they move to the popup layer along with the
			// panel.
			Utils.Utils.ChangeLayersRecursively(transform, "PopupLayer");
		}

		private void OnPackClicked(tk2dUIItem button)
		{
			ShopManager.Instance.Buy(packsByButton[button].PackId);
		}

		private void OnPurchaseSuccess()
		{
			PopupManager.Instance.CloseButtonClicked();
		}

		void OnDestroy()
		{
			ShopManager.Instance.PurchaseSuccess -= OnPurchaseSuccess;
			// The map is null when Init never ran.
			if (packsByButton != null)
			{
				foreach (tk2dUIItem button in packsByButton.Keys)
				{
					button.OnClickUIItem -= OnPackClicked;
				}
			}
		}
	}
}
