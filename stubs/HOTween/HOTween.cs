// Stand-in for HOTween's static entry (Holoville.HOTween.HOTween): starts, finds and kills tweens.
// Tweens advance with the engine stand-in's frames (scaled Time.deltaTime) through a hidden driver object,
// and stop by themselves when their target has been destroyed.
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween
{
    public static class HOTween
    {
        private static readonly List<Tweener> tweens = new List<Tweener>();
        private static HOTweenDriver driver;

        public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
        {
            return Add(new Tweener(p_target, p_duration, p_parms, false, 0f));
        }

        // Shakes the properties named in p_parms towards their given values and back, p_period seconds a swing.
        // p_amplitude only shapes the elastic swing of the original; here the swing reaches the given values.
        public static Tweener Shake(object p_target, float p_duration, TweenParms p_parms, float p_amplitude, float p_period)
        {
            return Add(new Tweener(p_target, p_duration, p_parms, true, p_period));
        }

        public static void Kill(object p_target)
        {
            tweens.RemoveAll(tween => tween.target == p_target);
        }

        public static bool IsTweening(object p_target)
        {
            return tweens.Exists(tween => tween.target == p_target);
        }

        private static Tweener Add(Tweener tween)
        {
            if (driver == null)
            {
                tweens.Clear();
                GameObject driverObject = new GameObject("HOTween");
                Object.DontDestroyOnLoad(driverObject);
                driver = driverObject.AddComponent<HOTweenDriver>();
            }
            tweens.Add(tween);
            return tween;
        }

        internal static void Update(float deltaTime)
        {
            foreach (Tweener tween in tweens.ToArray())
            {
                if (!tweens.Contains(tween))
                {
                    continue;
                }
                Object targetObject = tween.target as Object;
                if (tween.target is Object && targetObject == null)
                {
                    tweens.Remove(tween);
                    continue;
                }
                if (tween.Update(deltaTime))
                {
                    tweens.Remove(tween);
                    tween.Complete();
                }
            }
        }
    }
}
