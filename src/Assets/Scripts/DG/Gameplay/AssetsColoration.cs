using Holoville.HOTween;
using UnityEngine;

namespace DG.Gameplay
{
    /// <summary>
    /// Colors the sprites of the map assets (buildings, paths), steadily or blinking.
    /// </summary>
    public static class AssetsColoration
    {
        private const float BLINK_DURATION = 0.5f;

        /// <summary>
        /// Colors every sprite of the game object and of its children.
        /// </summary>
        public static void ColorGameObject(GameObject gameObject, Color color, bool blink = false)
        {
            tk2dSprite sprite = gameObject.GetComponent<tk2dSprite>();
            if (sprite != null)
            {
                Colortk2dSprite(sprite, color, blink);
            }

            foreach (Transform child in gameObject.transform)
            {
                ColorGameObject(child.gameObject, color, blink);
            }
        }

        /// <summary>
        /// Colors a sprite; a blinking sprite goes from white to the color and back until it is colored again.
        /// </summary>
        public static void Colortk2dSprite(tk2dSprite sprite, Color color, bool blink)
        {
            HOTween.Kill(sprite);

            if (blink)
            {
                sprite.color = Color.white;

                TweenParms parms = new TweenParms();
                parms.Prop("color", color);
                parms.Loops(-1, LoopType.Yoyo);
                HOTween.To(sprite, BLINK_DURATION, parms);
            }
            else
            {
                sprite.color = color;
            }
        }
    }
}
