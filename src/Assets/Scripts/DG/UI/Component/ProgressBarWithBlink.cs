using Holoville.HOTween;
using UnityEngine;

namespace DG.UI.Component
{
    /// <summary>
    /// Progress bar (health bar) whose bar blinks each time its value goes down.
    /// </summary>
    public class ProgressBarWithBlink : MonoBehaviour
    {
        public tk2dSlicedSprite slicedSpriteBar;

        public float blinkDuration = 0.1f;

        private float value = 1f;

        /// <summary>
        /// Sets the filled part of the bar, from 0 to 1.
        /// </summary>
        public float Value
        {
            set
            {
                // Here value is the setter argument, while the field is this.value. Input is
                // clamped to 0..1, only a decrease blinks, and the bar's x scale equals the stored
                // value.
                float newValue = Mathf.Clamp(value, 0f, 1f);

                if (newValue < this.value)
                {
                    Blink();
                }

                this.value = newValue;
                slicedSpriteBar.transform.localScale = new Vector3(newValue, 1f, 1f);
            }
        }

        private void Blink()
        {
            // Killing first and resetting to white restarts the blink cleanly when hits come
            // faster than a blink lasts.
            HOTween.Kill(slicedSpriteBar);
            slicedSpriteBar.color = Color.white;

            TweenParms parms = new TweenParms();
            parms.Prop("color", new Color(1f, 1f, 1f, 0.3f));
            // One yoyo round trip fades to 0.3 alpha and back, taking 2 × blinkDuration = 0.2 s by
            // default.
            parms.Loops(2, LoopType.Yoyo);
            HOTween.To(slicedSpriteBar, blinkDuration, parms);
        }
    }
}
