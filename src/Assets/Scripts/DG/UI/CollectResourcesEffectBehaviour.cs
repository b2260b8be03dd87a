using DG.Utils;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

namespace DG.UI
{
    /// <summary>
    /// Effect shown above an item when resources are collected: the resource icon and the amount rise, then the effect hides.
    /// </summary>
    public class CollectResourcesEffectBehaviour : MonoBehaviour
    {
        public tk2dSprite icon;
        public tk2dTextMesh amountLabel;

        public float duration = 1.2f;
        public float height = 80f;

        /// <summary>
        /// Plays the effect.
        /// </summary>
        /// <param name="parent">Item above which the effect is shown.</param>
        /// <param name="spriteId">Sprite id of the resource icon.</param>
        /// <param name="amount">Collected amount.</param>
        /// <param name="color">Color of the amount.</param>
        /// <param name="offset">Position of the effect from the item.</param>
        public void Play(Transform parent, int spriteId, int amount, Color color, Vector3 offset)
        {
            // Stops a rise left running by an earlier Play, so only this run's tween drives
            // localPosition.
            HOTween.Kill(transform);

            gameObject.SetActive(true);
            transform.parent = parent;
            transform.localPosition = offset;

            icon.SetSprite(spriteId);
            amountLabel.text = "+" + Utils.Utils.FormatPrice(amount);
            amountLabel.color = color;

            TweenParms parms = new TweenParms();
            // The effect rises by height from its start point: offset (0, 20, 0) with height 80
            // ends at (0, 100, 0) after duration seconds.
            parms.Prop("localPosition", offset + new Vector3(0, height, 0));
            parms.Ease(EaseType.EaseInSine);
            parms.OnComplete(OnPlayComplete);
            HOTween.To(transform, duration, parms);
        }

        private void OnPlayComplete(TweenEvent e)
        {
            gameObject.SetActive(false);
        }
    }
}
