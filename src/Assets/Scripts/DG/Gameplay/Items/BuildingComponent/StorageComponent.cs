/*
 * Drives a storage building's visuals: a fill sprite whose height follows the stored amount of one
 * resource against capacity, a fading collect icon, a "full" label, and a collect animation with a
 * floating effect. Start hooks account and level-up events that recompute the fill and push the
 * owner's capacity into the user model. Pits register through AddPit, which shows the collect icon
 * five seconds later; CollectPendingResources then sends a collect command, and its completion
 * plays the effect and stops every feeding pit once the resource is at its maximum. In battle, a
 * building with lootable resources starts full and drains with its health as it is attacked.
 */
using System;
using System.Collections.Generic;
using DG.Commands.Net;
using DG.Core;
using DG.Gameplay.Items.Pits;
using DG.Model;
using DG.UI;
using DG.UI.Panels;
using DG.Utils;
using Zenrorel.Core;
using UnityEngine;
using Logger = DG.Utils.Logger;

namespace DG
{
    namespace Gameplay
    {
        public class StorageComponent : DGBehaviour
        {
            /// <summary>
            /// Template only; Start clones it into collectButton, so the prefab itself is never
            /// shown.
            /// </summary>
            public tk2dSprite collectIcon;
            public tk2dSpriteAnimator resourceAnimation;
            public Transform resourceAnimationAnchor;

            /// <summary>
            /// The fill sprite slides vertically: fillingRatio 0 puts it at baseFillingPosition and
            /// 1 at baseFillingPosition + deltaFillingPosition.
            /// </summary>
            public tk2dSprite fillingAsset;
            public float fillingRatio;
            public float baseFillingPosition;
            public float deltaFillingPosition;

            public BuildingBehaviour buildingBehaviour;

            private UserModel userModel;
            private tk2dSprite collectButton;

            private void SetFillingPercentage()
            {
                // Ratio is mapped linearly and clamped so overfilled storage never overshoots,
                // e.g. base 10, delta 40, ratio 0.5 gives 30, ratio 1.5 gives 50 rather than 70.
                float localY = Mathf.Clamp(
                    baseFillingPosition + deltaFillingPosition * fillingRatio,
                    baseFillingPosition, baseFillingPosition + deltaFillingPosition);
                fillingAsset.transform.localPosition = new Vector3(fillingAsset.transform.localPosition.x, localY,
                    fillingAsset.transform.localPosition.z);
            }

            private void Awake()
            {
                if (resourceAnimation != null)
                {
                    // The animator is cloned, parented, placed at the anchor if one is set, and
                    // left hidden until a collect or an attack plays it.
                    resourceAnimationInstance = Instantiate(resourceAnimation);
                    resourceAnimationInstance.name = "ResourceAnimation";
                    resourceAnimationInstance.transform.parent = transform;
                    if (resourceAnimationAnchor != null)
                    {
                        resourceAnimationInstance.transform.position = resourceAnimationAnchor.position;
                    }
                    // The completion handler hides the clone again after each play.
                    resourceAnimationInstance.AnimationCompleted = EffectAnimationCompleteDelegate;
                    resourceAnimationInstance.gameObject.SetActive(false);
                }
                // The effect is not parented to this object, so OnDestroy has to destroy it
                // explicitly.
                effect = (GameObject) Instantiate(Resources.Load("Prefabs/UI/CollectResourcesEffect"));
                effect.SetActive(false);
                // Created in Awake so AddPit works even when a pit registers before this
                // component's Start runs.
                collectingPits = new List<PitsComponent>();
            }

            /// <summary>
            /// Pits currently feeding this storage; their count decides whether the collect icon
            /// gets scheduled.
            /// </summary>
            private List<PitsComponent> collectingPits;
            private tk2dSpriteAnimator resourceAnimationInstance;

            private DefensiveComponent defensiveComponent;
            private GameObject effect;

            // Use this for initialization
            private void Start()
            {
                // Overwrites the public field with the BuildingBehaviour on this same GameObject.
                buildingBehaviour = gameObject.GetComponent<BuildingBehaviour>();
                userModel = DataManager.Instance.Get<UserModel>();
                userModel.AccountChanged += UpdateFilling;
                buildingBehaviour.StatsComponent.LevelUpped += OnLevelUp;
                collectButton =
                    Instantiate<GameObject>(collectIcon.gameObject).GetComponent<tk2dSprite>();
                collectButton.name = "CollectButton";
                // Objects lower on screen draw on top, e.g. y = 200 gives 10000 - 200 + 10 = 9810;
                // the +10 lifts the icon above the building itself.
                collectButton.SortingOrder = (int) (10000f - gameObject.transform.position.y) + 10;

                string iconName;
                switch (buildingBehaviour.StatsComponent.resourceId)
                {
                    case Resource.Gold:
                        iconName = "icon_gold_loot";
                        break;
                    case Resource.Food:
                        iconName = "icon_food_loot";
                        break;
                    case Resource.Mana:
                        iconName = "icon_mana_loot";
                        break;
                    default:
                        iconName = "icon_pit_mined";
                        break;
                }
                collectButton.SetSprite(iconName);
                collectButton.transform.parent = gameObject.transform;
                collectButton.gameObject.transform.localPosition = new Vector3(0.0f, 170.0f, -1.0f);
                collectButton.scale = new Vector3(0.9f, 0.9f, 1.0f);
                // Alpha 0 keeps the icon invisible until ShowCollectIcon fades it in.
                collectButton.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

                // Needs userModel and buildingBehaviour, so it must come after both are fetched
                // above.
                SetMaxResources();

                fullLabel =
                    ((GameObject)
                        Instantiate(Resources.Load("Prefabs/UI/Label/FullLabel"))).GetComponent
                        <tk2dTextMesh>();
                fullLabel.transform.parent = gameObject.transform;
                fullLabel.transform.localPosition = new Vector3(0.0f, 50.0f, -30.0f);
                fullLabel.gameObject.SetActive(false);
                userModel.AccountChanged += OnAccountChanged;

                // hasResourcesPending is public and may already be set before Start; only the
                // owner sees the icon.
                if (hasResourcesPending && buildingBehaviour.StatsComponent.ownerId == userModel.UserId)
                {
                    ShowCollectIcon();
                }

                if (resourceAnimation != null)
                {
                    defensiveComponent = gameObject.GetComponent<DefensiveComponent>();
                    if (defensiveComponent != null)
                    {
                        BattleModel battleModel = DataManager.Instance.Get<BattleModel>();
                        // The lootable array is only trusted when it holds one entry per resource
                        // type, so the index below cannot go out of range.
                        if (battleModel.LootableResources != null && battleModel.LootableResources.Length == (int) Resource.NumberOfEnums)
                        {
                            if (battleModel.LootableResources[(int) buildingBehaviour.StatsComponent.resourceId] >
                                0)
                            {
                                // Lootable storage starts full and then drains through
                                // DefensiveComponentAttacked; with nothing to loot but units
                                // present it shows empty, otherwise the ratio from SetMaxResources
                                // stays.
                                fillingRatio = 1;
                                defensiveComponent.Attacked += DefensiveComponentAttacked;
                            }
                            else if (battleModel.Units.Count > 0)
                            {
                                fillingRatio = 0;
                            }
                        }

                        SetFillingPercentage();
                    }
                }
            }

            private tk2dTextMesh fullLabel;
            public bool hasResourcesPending;

            /// <summary>
            /// Shows the "full" label only to the owner when the held amount reaches this level's
            /// capacity; level 0 is skipped entirely, leaving the label as it was.
            /// </summary>
            private void OnAccountChanged(object sender, EventArgs e)
            {
                if (buildingBehaviour.StatsComponent.level > 0)
                {
                    int cap = buildingBehaviour.BuildingData.Levels[buildingBehaviour.StatsComponent.level].
                        Capacity;
                    float resource = userModel.GetResource(buildingBehaviour.StatsComponent.resourceId);
                    if (resource >= cap && userModel.UserId == buildingBehaviour.StatsComponent.ownerId)
                    {
                        fullLabel.gameObject.SetActive(true);
                    }
                    else
                    {
                        fullLabel.gameObject.SetActive(false);
                    }
                }
            }

            private void OnEnable()
            {
            }

            private void OnDisable()
            {
                // The Attacked handler is only added in Start when a resource animation and a
                // defensive component exist, so removal mirrors those same conditions.
                if (resourceAnimation != null && defensiveComponent != null)
                {
                    defensiveComponent.Attacked -= DefensiveComponentAttacked;
                }
            }

            public void CollectPendingResources()
            {
                // The icon is always stopped and hidden, even when nothing is pending.
                Holoville.HOTween.HOTween.Kill(collectButton);
                collectButton.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                if (hasResourcesPending)
                {
                    CollectResourcesCommand command =
                        new CollectResourcesCommand((int) buildingBehaviour.StatsComponent.resourceId);
                    command.Completed += OnResourcesCollected;
                    command.Execute();
                    // Restarts the five-second timer so the icon comes back while pits keep
                    // feeding.
                    UpdateCollectState();

                    if (resourceAnimationInstance != null)
                    {
                        resourceAnimationInstance.gameObject.SetActive(true);
                        resourceAnimationInstance.Play();
                    }

                    AudioClip audio = null;
                    switch (buildingBehaviour.StatsComponent.resourceId)
                    {
                        case Resource.Gold:
                            audio = SoundManager.i.sfx_collect_gold;
                            break;
                        case Resource.Food:
                            audio = SoundManager.i.sfx_collect_food;
                            break;
                        case Resource.Mana:
                            audio = SoundManager.i.sfx_collect_mana;
                            break;
                        // Any resource other than gold, food or mana falls back to the gold sound.
                        default:
                            audio = SoundManager.i.sfx_collect_gold;
                            break;
                    }
                    SoundManager.i.PlaySound(audio);
                }
                // Cleared in every case, so a second call does nothing until ShowCollectIcon sets
                // it again.
                hasResourcesPending = false;
            }

            /// <summary>
            /// Unhooks itself first so the command's completion is handled once; the effect then
            /// flies the resource icon, the collected amount and the resource colour 100 units
            /// above the building.
            /// </summary>
            private void OnResourcesCollected(object sender, EventArgs e)
            {
                ((CollectResourcesCommand) sender).Completed -= OnResourcesCollected;
                effect.SetActive(true);
                effect.GetComponent<CollectResourcesEffectBehaviour>().Play(
                    buildingBehaviour.gameObject.transform,
                    DataManager.Instance.Get<ConfigModel>().AppConfig.resourceIcons[
                        (int) buildingBehaviour.StatsComponent.resourceId].spriteId,
                    ((CollectResourcesCommand) sender).response.CollectedResources,
                    DataManager.Instance.Get<ConfigModel>().AppConfig.resourceColor[
                        (int) buildingBehaviour.StatsComponent.resourceId],
                    new Vector3(0, 100, 0));
                // Once storage is at its maximum, all feeding pits are stopped; a copy of the list
                // is iterated so changes to collectingPits during StopCollect cannot break the
                // loop, and any exception is logged by message only.
                if (userModel.GetResource(buildingBehaviour.StatsComponent.resourceId) >=
                    userModel.GetMaxResource(buildingBehaviour.StatsComponent.resourceId))
                {
                    try
                    {
                        List<PitsComponent> pitsBeingCollected = new List<PitsComponent>(collectingPits);
                        foreach (PitsComponent pitsComponent in pitsBeingCollected)
                        {
                            pitsComponent.StopCollect(false, false);
                        }
                    }
                    catch (Exception exception)
                    {
                        Logger.LogError(exception.Message);
                    }
                }
            }

            /// <summary>
            /// Only for the owner's built storage: the user's maximum for this resource becomes
            /// this level's capacity, then the fill is redrawn against it.
            /// </summary>
            private void SetMaxResources()
            {
                if (buildingBehaviour.StatsComponent.ownerId == userModel.UserId &&
                    buildingBehaviour.StatsComponent.level > 0)
                {
                    userModel.SetMaxResource(buildingBehaviour.StatsComponent.resourceId,
                        buildingBehaviour.BuildingData.Levels[buildingBehaviour.StatsComponent.level].
                            Capacity);
                    ComputeFilling();
                }
            }

            /// <summary>
            /// Re-applies the same resource-to-icon mapping as Start and raises the capacity to the
            /// new level.
            /// </summary>
            private void OnLevelUp(object sender, EventArgs e)
            {
                string iconName;
                switch (buildingBehaviour.StatsComponent.resourceId)
                {
                    case Resource.Gold:
                        iconName = "icon_gold_loot";
                        break;
                    case Resource.Food:
                        iconName = "icon_food_loot";
                        break;
                    case Resource.Mana:
                        iconName = "icon_mana_loot";
                        break;
                    default:
                        iconName = "icon_pit_mined";
                        break;
                }
                collectButton.SetSprite(iconName);
                SetMaxResources();
            }

            private void ComputeFilling()
            {
                // Example: 750 held of a 1000 maximum gives a ratio of 0.75; a maximum of 0 gives
                // 0 instead of dividing by zero.
                if (userModel.GetMaxResource(buildingBehaviour.StatsComponent.resourceId) > 0)
                {
                    fillingRatio = (float) userModel.GetResource(buildingBehaviour.StatsComponent.resourceId)/
                                   (float) userModel.GetMaxResource(
                                       buildingBehaviour.StatsComponent.resourceId);
                }
                else
                {
                    fillingRatio = 0.0f;
                }
                SetFillingPercentage();
            }

            public void UpdateFilling(object sender, EventArgs e)
            {
                ComputeFilling();
            }

            /// <summary>
            /// Removes the handlers added in Start; the Attacked handler is removed in OnDisable
            /// instead.
            /// </summary>
            private void OnDestroy()
            {
                userModel.AccountChanged -= UpdateFilling;
                buildingBehaviour.StatsComponent.LevelUpped -= OnLevelUp;
                userModel.AccountChanged -= OnAccountChanged;
                Destroy(effect);
            }

            public void AddPit(PitsComponent pit)
            {
                collectingPits.Add(pit);
                UpdateCollectState();
            }

            public void RemovePit(PitsComponent pit)
            {
                // Does not cancel a scheduled ShowCollectIcon, so an icon already queued still
                // appears.
                collectingPits.Remove(pit);
            }

            private void UpdateCollectState()
            {
                // Cancelling first means repeated AddPit calls restart one five-second timer
                // instead of stacking several.
                CancelInvoke("ShowCollectIcon");
                if (collectingPits.Count > 0)
                {
                    Invoke("ShowCollectIcon", 5.0f);
                }
            }

            /// <summary>
            /// Below capacity the icon fades from alpha 0 to 1 over half a second and a collect is
            /// marked pending; at or above capacity it is hidden and nothing is pending, so full
            /// storage offers no collect.
            /// </summary>
            public void ShowCollectIcon()
            {
                int cap = buildingBehaviour.BuildingData.Levels[buildingBehaviour.StatsComponent.level].Capacity;
                float resource = userModel.GetResource(buildingBehaviour.StatsComponent.resourceId);

                if (resource < cap)
                {
                    if (collectButton != null)
                    {
                        Holoville.HOTween.HOTween.Kill(collectButton);
                        collectButton.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                        Color toColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

                        Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
                        parms.Prop("color", toColor);
                        Holoville.HOTween.HOTween.To(collectButton, 0.5f, parms);
                    }
                    hasResourcesPending = true;
                }
                else
                {
                    Holoville.HOTween.HOTween.Kill(collectButton);
                    collectButton.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

                    hasResourcesPending = false;
                }
            }

            public void Disable()
            {
            }

            /// <summary>
            /// Re-enabling the building collects anything still pending at once.
            /// </summary>
            public void Enable()
            {
                if (hasResourcesPending)
                {
                    CollectPendingResources();
                }
            }

            private void EffectAnimationCompleteDelegate(tk2dSpriteAnimator sprite,
                                                         tk2dSpriteAnimationClip clip)
            {
                resourceAnimationInstance.gameObject.SetActive(false);
            }

            /// <summary>
            /// The fill follows the fraction of health left at the current level, and the resource
            /// animation plays on each hit.
            /// </summary>
            private void DefensiveComponentAttacked(object sender, ItemEventArgs e)
            {
                fillingRatio = buildingBehaviour.StatsComponent.health /
                               buildingBehaviour.BuildingData.Levels[buildingBehaviour.StatsComponent.level].
                                   Health;
                SetFillingPercentage();
                resourceAnimationInstance.gameObject.SetActive(true);
                resourceAnimationInstance.Play();
            }
        }
    }
}
