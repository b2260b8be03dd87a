/*
 * Gives an item health, damage handling and destruction. InitComponent creates a health bar from a
 * building or unit prefab, plus an optional hit-effect clone, both hidden at first. ReceiveDamage
 * records the hit for replay, raises Attacked, shows the bar, subtracts the attacker's damage
 * through StatsComponent, shakes and plays the effect, then either raises Destroyed at zero health
 * or schedules the bar to hide. In replay battles, Destroyed comes from PlayDestroyAction rather
 * than from ReceiveDamage. Destroy removes all remaining health and raises Destroyed directly.
 */
using HOTween = Holoville.HOTween.HOTween;
using Zenrorel.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.UI.Component;
using DG.Model;
using DG.Core;

namespace DG.Gameplay
{
    /// <summary>
    /// Defensive component.
    /// </summary>
	[RequireComponent(typeof(StatsComponent))]
    public class DefensiveComponent : BaseItemComponent
    {
        /// <summary>
        /// Null until InitComponent runs; every health bar method checks it before use.
        /// </summary>
        private ProgressBarWithBlink healthBar;

        public Transform effectAnchor;
        /// <summary>
        /// Used only for the unit bar; buildings always place their bar at (0, 280, -2).
        /// </summary>
        public Transform healthBarAnchor;
        /// <summary>
        /// A sprite that is cloned once in InitComponent; hits play the clone, not this one.
        /// </summary>
        public tk2dSprite effect;
        private StatsComponent statsComponent;
        
        private tk2dSpriteAnimator effectAnimation;
        private tk2dSprite effectInstance;
        
        public event EventHandler<ItemEventArgs> Attacked;
        /// <summary>
        /// Raised with this item as the payload; DetectionItemArrayList and BuildingBehaviour
        /// attach handlers to it.
        /// </summary>
        public event EventHandler<ItemEventArgs> Destroyed;
        public Block SpawnBlock { get; set; }
        
        #region public methods
       
        protected override void InitComponent()
        {
            statsComponent = gameObject.GetComponent<StatsComponent>();            
            // A BuildingMainComponent on the same object selects the building health bar; anything
            // else gets the unit bar.
            if (gameObject.GetComponent<BuildingMainComponent>() != null)
            {
                healthBar = ((GameObject)Instantiate(Resources.Load("Prefabs/UI/ProgressBar/BuildingHealthBar"))).GetComponent<ProgressBarWithBlink>();
                healthBar.transform.parent = gameObject.transform;
                healthBar.transform.localPosition = new Vector3(0, 280, -2);    
            }
            else
            {
                healthBar = ((GameObject)Instantiate(Resources.Load("Prefabs/UI/ProgressBar/UnitHealthBar"))).GetComponent<ProgressBarWithBlink>();
                healthBar.transform.parent = gameObject.transform;
                if (healthBarAnchor != null)
                {
                    healthBar.transform.localPosition = healthBarAnchor.localPosition;
                }
                else
                {
                    healthBar.transform.localPosition = new Vector3(-30, 80, -2);
                }
            }        
            // The bar starts hidden and appears only when damage is taken.
            HideHealthBar();

            if (effect != null)
            {
                effectInstance = Instantiate(effect);
                effectInstance.name = "effect";
                effectInstance.transform.parent = transform;
                
                // Without an anchor, the clone keeps the position and scale it had when
                // instantiated.
                if(effectAnchor != null)
                {
                    effectInstance.transform.position = effectAnchor.position;
                    effectInstance.scale = effectAnchor.localScale;
                }
                
                effectAnimation = effectInstance.GetComponent<tk2dSpriteAnimator>();   
                if (effectAnimation != null)
                {
                    // When the hit animation finishes, the effect object is switched off again, so
                    // it is visible only while playing.
                    effectAnimation.AnimationCompleted = EffectAnimationCompleteDelegate;
                }
            
                effectInstance.gameObject.SetActive(false); 
            }
        }

        private void Shake()
        {
            var assetsTransform = gameObject.transform.Find("Assets");
            if (assetsTransform != null)
            {
                // A transform that is already tweening is not shaken again, so rapid hits do not
                // pile up shakes.
                if(!HOTween.IsTweening(assetsTransform))
                {
                        Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();

                        // The shake lasts 0.2 seconds and loops twice toward an offset of 5 on x
                        // and y; Upgrades gets the same shake below.
                        parms.Prop("localPosition", assetsTransform.localPosition+new Vector3(5, 5, 0));
                        parms.Loops(2);
                        parms.Ease(Holoville.HOTween.EaseType.EaseInOutSine);
                        HOTween.Shake(assetsTransform, 0.2f, parms, 5, 0.3f);
                }
            }
            var upgradesTransform = gameObject.transform.Find("Upgrades");
            if (upgradesTransform  != null)
            {
                if(!HOTween.IsTweening(upgradesTransform))
                {
                        Holoville.HOTween.TweenParms parmsUpgrade = new Holoville.HOTween.TweenParms();
                        
                        parmsUpgrade.Prop("localPosition", upgradesTransform.localPosition+new Vector3(5, 5, 0));
                        parmsUpgrade.Loops(2);
                        parmsUpgrade.Ease(Holoville.HOTween.EaseType.EaseInOutSine);
                        HOTween.Shake(upgradesTransform, 0.2f, parmsUpgrade, 5, 0.3f);
                }
            }
        }
        
        public void ReceiveDamage(ItemBehaviour attacker)
        {
            // Self-hits, hits on an already dead item and hits from attackers with no positive
            // damage are dropped before any recording, event or health change.
            if (ItemBehaviour == attacker) return;
            if (statsComponent.health <= 0) return;
            if (attacker.StatsComponent.damage <= 0) return;
            
            // The hit is recorded before health changes, so a replay calling
            // PlayReceiveDamageAction goes through the same checks in the same order.
            RecordReceiveDamageAction(attacker);
            
            if (Attacked != null) Attacked(this, new ItemEventArgs(attacker));
            
            ShowHealthBar();
            // Cancelling the pending hide means each new hit restarts the hide delay instead of
            // letting an earlier timer hide the bar mid-attack.
            CancelInvoke("HideHealthBar");
            
            statsComponent.RemoveHealth(attacker.StatsComponent.damage);
            UpdateHealthBar();
            
            // The shake and hit effect run only for items that have an effect prefab.
            if (effectInstance != null)
            {
                Shake();
                effectInstance.gameObject.SetActive(true); 
                if (effectAnimation != null) effectAnimation.Play();
            }
            
            if (statsComponent.health <= 0)
            {
                RecordDestroyAction();

                // In a replay, the recorded Destroy action raises Destroyed through
                // PlayDestroyAction, so it is not raised here as well.
                if (DataManager.Instance.Get<BattleModel>().Type != BattleModel.BattleType.Replay)
                {
                    HideHealthBar();
                    
                    if (Destroyed != null) Destroyed(this, new ItemEventArgs(ItemBehaviour));                    
                }
            }
            else
            {   
                // A surviving item hides its bar after the configured time unless another hit
                // cancels the timer first.
                Invoke("HideHealthBar", DataManager.Instance.Get<ConfigModel>().AppConfig.UnitHealthBarTime);         
            }
        }
        
        private void RecordReceiveDamageAction(ItemBehaviour attacker)
        {
            if (ItemBehaviour.IsRecording)
            {
                // The attacker's id is its key in BattleItems, found by linear search; an attacker
                // that is not listed is recorded as 0.
                int targetUnitId = 0;
                var items = DataManager.Instance.Get<BattleModel>().BattleItems;
                foreach(KeyValuePair<int, ItemBehaviour> pair in items)
                {
                    if (pair.Value == attacker)
                    {
                        targetUnitId = pair.Key;
                        break;
                    }
                }
                ItemBehaviour.RecordAction("ReceiveDamage", targetUnitId);
            }
        }
        
        public void PlayReceiveDamageAction(int targetUnitId)
        {
            // Resolves the recorded id back to the attacker and runs the normal damage path,
            // including its early returns.
            ItemBehaviour itemBehaviour = DataManager.Instance.Get<BattleModel>().BattleItems[targetUnitId];
            ReceiveDamage(itemBehaviour);
        }
        
        private void RecordDestroyAction()
        {
            if (ItemBehaviour.IsRecording)
            {
                ItemBehaviour.RecordAction("Destroy");
            }
        }
        
        public void PlayDestroyAction()
        {
            // Health is not touched here; the item is expected to have reached zero during the
            // replayed hits.
            HideHealthBar();
            
            if (Destroyed != null) Destroyed(this, new ItemEventArgs(ItemBehaviour));
        }
 
        public void Destroy()
        {
            // A dead item is left alone, so this path cannot raise Destroyed twice.
            if (statsComponent.health <= 0) return;
            
            CancelInvoke("HideHealthBar");
            
            // Removing exactly the current health brings it to zero whatever the item's maximum
            // is.
            statsComponent.RemoveHealth(statsComponent.health);
            
            UpdateHealthBar();
            HideHealthBar();
            
            if (Destroyed != null) Destroyed(this, new ItemEventArgs(ItemBehaviour));
        }
        #endregion

        #region private methods

        private void UpdateHealthBar()
        {
            if (healthBar != null)
            {
                // The bar shows remaining health over maximum, with negative ratios clamped to 0.
                healthBar.Value = Mathf.Max(0, statsComponent.health / statsComponent.maxHealth);    
            }   
        }
        
        private void ShowHealthBar()
        {
            if (healthBar != null)
            {
                // Bars for the current user's items switch to the "life_bar_gs" sprite; others
                // keep the prefab's sprite.
                if (statsComponent.ownerId == DataManager.Instance.Get<UserModel>().UserId)
                {
                    healthBar.slicedSpriteBar.SetSprite("life_bar_gs");
                }
                healthBar.gameObject.SetActive(true);   
            }   
        }
        
        private void HideHealthBar()
        {
            if ((healthBar != null))
            {
                healthBar.gameObject.SetActive(false);
            }
        }
        
        #endregion
        
        #region delegates
        private void EffectAnimationCompleteDelegate(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip)
        {
            // The animator sits on effectInstance, so this deactivates the effect clone itself.
            effectAnimation.gameObject.SetActive(false);  
        }
        
        #endregion
    }
}
