/*
 * Holds a unit button's labels and sprites, and greys it out on Disable in a different way for
 * dragons than for other units.
 */
using UnityEngine;
using DG.Core;
using DG.Utils;

namespace DG.UI.Panels.Components
{
    public class UnitButtonBehaviour : DGBehaviour
    {
        public tk2dTextMesh countLabel;
        public tk2dTextMesh levelLabel;
        public tk2dSprite unitIcon;
        public tk2dSprite unitIconOverlay;

        public bool isDragon;

        public void Disable()
        {
            // Dragons keep their tint and only drop to half alpha on both the icon and the
            // overlay. Other units become a flat half-grey at half alpha.
            if (isDragon)
            {
                unitIcon.color = new Color(unitIcon.color.r, unitIcon.color.g, unitIcon.color.b, 0.5f);
                unitIconOverlay.color = new Color(unitIconOverlay.color.r, unitIconOverlay.color.g, unitIconOverlay.color.b
                    , 0.5f);
            }
            else
            {
                unitIcon.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
            }
        }
    }
}
