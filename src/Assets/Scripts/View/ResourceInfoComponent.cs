/*
 * Shows a resource amount and its maximum as formatted text and fills a progress bar with their
 * ratio.
 */
using UnityEngine;
using DG.Utils;
using DG.Core;

namespace DG.View {
    public class ResourceInfoComponent : DGBehaviour {

        public tk2dTextMesh currentResourcesAmountTextMesh;
        public tk2dTextMesh maxResourcesAmountTestMesh;
        public tk2dUIProgressBar progressBar;
        public tk2dSprite icon;

        public void setData(float currentAmount, float maxAmount)
        {
            // The cast drops any fraction, so 99.9 is shown as 99.
            currentResourcesAmountTextMesh.text = DG.Utils.Utils.FormatPrice((int)currentAmount);
            maxResourcesAmountTestMesh.text = "Max: " + DG.Utils.Utils.FormatPrice((int)maxAmount);
            // A zero maximum gives no usable ratio, so the bar is emptied; otherwise 250 of 1000
            // fills it to 0.25.
            if (maxAmount == 0f)
            {
                progressBar.Value = 0.0f;
            }
            else
            {
                progressBar.Value = currentAmount / maxAmount;
            }
        }
    }
}
