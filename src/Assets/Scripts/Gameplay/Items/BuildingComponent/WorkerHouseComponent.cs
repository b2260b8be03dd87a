/*
 * Shows the worker button on the shared building menu for this building while it is enabled.
 * Clicking the button opens the first shop whose category is Worker. Enable and Disable attach and
 * remove the click handler, so the two calls must stay paired.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Core;
using Zenrorel.Core;
using DG.Gameplay;
using DG.Gameplay.Items.BuildingComponent;
using DG.UI;
using DG.VO;
using DG.Model;




namespace Assets.Scripts.Gameplay.Items.BuildingComponent
{
    [RequireComponent(typeof(BuildingMainComponent))]
    public class WorkerHouseComponent : DGBehaviour
    {

        private tk2dUIItem workerButton;

        private void Start()
        {
            workerButton = GameObject.Find("BuildingMenu").GetComponent<BuildingMenu>().workerButton;
        }

        private void ShowWorkersShop()
        {
            // Stays -1 if no shop has the Worker category, and -1 is then passed to DisplayShop.
            int workerShopID = -1;
            IDictionary<int, IItemVO> shopVOs = Singleton<DataManager>.Instance.Get<GameModel>().Get<ShopVO>();
            foreach (var shopVO in shopVOs)
            {
                // The cast gives null for any entry that is not a ShopVO, and the category read on
                // the next line would then fail.
                var shop = shopVO.Value as ShopVO;
                if (shop.Category == (int)ShopCategory.Worker)
                {
                    workerShopID = shop.id;
                    break;
                }
            }

            PopupHelper.DisplayShop(workerShopID);
        }

        public void Enable()
        {
            workerButton.gameObject.SetActive(true);
            workerButton.OnClick += ShowWorkersShop;
        }

        public void Disable()
        {
            // The null check guards against Disable running before Start has looked up the button.
            if (workerButton != null)
            {
                workerButton.gameObject.SetActive(false);
                workerButton.OnClick -= ShowWorkersShop;
            }
        }

    }
}
