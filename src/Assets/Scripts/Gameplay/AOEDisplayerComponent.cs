/*
 * Shows an area-of-effect sprite at each target that the sibling OffensiveComponent hits.
 * InitComponent makes one hidden copy of the AOEEffect prefab. The TargetHit handler, subscribed
 * in OnEnable, moves, reveals and optionally grows that same copy, so a new hit restarts it rather
 * than spawning another. OnEnable relies on offensiveComponent, which only InitComponent assigns.
 */
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

namespace DG.Gameplay
{
    [RequireComponent(typeof(StatsComponent))]
    [RequireComponent(typeof(OffensiveComponent))]
    public class AOEDisplayerComponent : BaseItemComponent
    {
        public tk2dSprite AOEEffect;
        public bool scaleAOE = true;
        public float AOEDuration = 0.3f;
        
        private OffensiveComponent offensiveComponent;
        private tk2dSprite AOEEffectInstance;
        
        protected override void InitComponent()
        {
            offensiveComponent = GetComponent<OffensiveComponent>();
            
            if(AOEEffect != null)
            {
                AOEEffectInstance = UnityEngine.Object.Instantiate(AOEEffect);
                AOEEffectInstance.name = "AOE Effect";
                AOEEffectInstance.transform.parent = transform;
                AOEEffectInstance.gameObject.SetActive(false);
            }    
        }

        void OnEnable()
        {
            offensiveComponent.TargetHit += OffensiveComponentTargetHit;
        }
        
        void OnDisable()
        {
            offensiveComponent.TargetHit -= OffensiveComponentTargetHit;
        }

        void OffensiveComponentTargetHit(object sender, HitEventArgs e)
        {
            // Nothing is shown when no prefab was given, when the AOE stat is zero or below, or
            // when the hit has no target.
            if(AOEEffectInstance != null && ItemBehaviour.StatsComponent.AOE > 0 &&
               e.Target != null)
            {
                if(!AOEEffectInstance.gameObject.activeSelf)
                {
                    AOEEffectInstance.gameObject.SetActive(true);
                }
                AOEEffectInstance.transform.position =  e.TargetPosition;
                // One below the target's sorting order draws the effect just behind the hit item.
                AOEEffectInstance.SortingOrder = e.Target.SortingOrder - 1;

                if (scaleAOE)
                {
                    // Scale restarts at zero and tweens linearly to the AOE stat on every axis;
                    // AOE 3 with the default 0.3 s duration grows from (0,0,0) to (3,3,3) in 0.3
                    // s. With scaleAOE off, the instance keeps whatever scale it already had.
                    AOEEffectInstance.scale = new Vector3(0,0,0);
                    TweenParms tween = new TweenParms();
                    tween.Prop("scale", new Vector3(ItemBehaviour.StatsComponent.AOE,
                                                        ItemBehaviour.StatsComponent.AOE,
                                                        ItemBehaviour.StatsComponent.AOE));
                
                    tween.OnComplete(OnTweenComplete);
                    tween.Ease(EaseType.Linear);
                    HOTween.To(AOEEffectInstance, AOEDuration, tween);
                }
            }
        }
        
        void OnTweenComplete(TweenEvent p_callbackData)
        {
            // Zero scale hides the effect while leaving it active, so later hits only reposition
            // and re-tween it.
            AOEEffectInstance.scale = new Vector3(0,0,0);
        }
    }
}
