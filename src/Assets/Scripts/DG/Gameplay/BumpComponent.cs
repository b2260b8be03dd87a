/*
 * Gives a quick pop when its building is selected: BuildingMainComponent's activation pass calls
 * Enable, which starts a HOTween scale tween.
 */
using DG.Core;
using Holoville.HOTween;
using UnityEngine;


namespace DG.Gameplay
{

    [RequireComponent(typeof(BuildingMainComponent))]
    public class BumpComponent : DGBehaviour
    {
        public GameObject bumpContent;

        public void Enable()
        {
            BounceUp();
        }

        public void BounceUp()
        {
            // Resetting to 1 first makes the target always (1.1, 1.1, 1) and keeps repeated bumps
            // from compounding.
            bumpContent.transform.localScale = new Vector3(1, 1, 1);
            TweenParms parms = new TweenParms();
            parms.Prop("localScale",
                       new Vector3(bumpContent.transform.localScale.x + 0.1f,
                                   bumpContent.transform.localScale.y + 0.1f,
                                   bumpContent.transform.localScale.z));
            // Two yoyo loops mean 0.1 s up, then 0.1 s back.
            parms.Loops(2, LoopType.Yoyo);
            parms.Ease(EaseType.EaseInOutSine);
            HOTween.To(bumpContent.transform, 0.1f, parms);
        }
    }
}
