/*
 * Shows a price as one amount with the matching resource icon, taken from the first positive entry
 * of a cost array; index 0 is never looked at. The label is re-centred from its estimated mesh
 * width. Both label and icon hide when no entry after index 0 is positive.
 */
using UnityEngine;
using DG.UI;
using Zenrorel;
using Zenrorel.Core;
using DG.Core;
using DG.Model;
using DG.DataStructures;
using DG.Utils;

namespace DG.UI
{
    public class PriceLabelWithIconBehaviour : MonoBehaviour
    {
        public tk2dSprite iconSprite;
        public tk2dTextMesh priceLabel;

        public void SetPrice(int[] cost)
        {
            bool isCostEmpty = true;

            // Only the first positive amount is shown: for {0, 0, 120, 40} index 2 wins and the
            // icon comes from resourceIcons[2].
            for (int i = 1; i < cost.Length; i++)
            {
                if (cost[i] > 0)
                {
                    priceLabel.text = Utils.Utils.FormatPrice(cost[i]);
                    iconSprite.SetSprite(DataManager.Instance.Get<ConfigModel>().AppConfig.resourceIcons[i].spriteId);

                    isCostEmpty = false;
                    break;
                }

            }

            Bounds bounds = priceLabel.GetEstimatedMeshBoundsForString(priceLabel.text);
            // Shifts the label left by half its estimated width, plus 6 units, so it stays centred
            // as the length of its text changes.
            priceLabel.transform.localPosition = new Vector3(-bounds.size.x / 2f + 6, priceLabel.transform.localPosition.y, 0f);

            iconSprite.gameObject.SetActive(!isCostEmpty);
            priceLabel.gameObject.SetActive(!isCostEmpty);
        }
    }
}
