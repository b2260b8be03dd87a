/*
 * Extends the unit button with a reference to an egg sprite.
 */
using DG.VO;
using UnityEngine;

namespace DG.UI.Panels.Components
{
    public class DragonButtonBehaviour : UnitButtonBehaviour
    {
        public tk2dSprite egg;
    }
}
