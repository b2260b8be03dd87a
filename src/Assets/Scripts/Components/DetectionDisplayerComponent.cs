/*
 * Displays an item's detection state: enter, stay and exit alert icons, a fading detection-range
 * sprite with a matching blind-range sprite, and, when showDebug is set, a batched grid with one
 * sprite per covered cell. InitComponent fills the references the handlers rely on and creates
 * every display object from the inspector assets, parented under the item and hidden, so it has to
 * run before any event arrives. The DetectionComponent's enter, stay and exit events then swap the
 * icons and start the range fade through SetDetectionRangeVisivility. Block and stats change
 * events rebuild the debug grid through UpdateDetectionRange, ConstructRange and InBlindRange.
 * Attach, Detach and Hide let outside code reparent or hide these objects.
 */
using DG.Core;
using DG.Model;
using DG.VO;
using DG.Utils;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Zenrorel.Core;
using UnityEngine;

namespace DG.Gameplay
{
    /// <summary>
    /// The three required siblings are fetched in InitComponent and used afterwards without null
    /// checks.
    /// </summary>
    [RequireComponent(typeof(DetectionComponent))]
    [RequireComponent(typeof(StatsComponent))]
    [RequireComponent(typeof(MapPositionComponent))]
    public class DetectionDisplayerComponent : BaseItemComponent, IHideableComponent
    {
        /// <summary>
        /// World position copied to each alert icon when it is created; when null, the icons keep
        /// the world position the prefab instance was created at.
        /// </summary>
        public Transform detectionAlertIconAnchor;
        public tk2dSprite detectionAlertRangeEnterIcon;
        public tk2dSprite detectionAlertRangeStayIcon;
        public tk2dSprite detectionAlertRangeExitIcon;
        /// <summary>
        /// Instantiated twice, once for the full detection range and once for the blind range; both
        /// copies are scaled and colour-tweened in SetDetectionRangeVisivility.
        /// </summary>
        public tk2dSprite detectionRangeRenderAsset;
        /// <summary>
        /// Turns on the per-cell debug grid; it is checked at creation and again before each later
        /// use of the batcher.
        /// </summary>
        public bool showDebug;
        /// <summary>
        /// Template only: its sprite collection, sprite id, colour, local scale and layer are
        /// copied into the debug cells and batcher, and it is never instantiated.
        /// </summary>
        public tk2dSprite detectionRangeDebugRenderAsset;

        private GameModel gameModel;
        private MapModel mapModel;
        private DetectionComponent detectionComponent;
        private MapPositionComponent mapPositionComponent;
        private StatsComponent statsComponent;
        private tk2dSprite detectionRangeEnterIconInstance;
        private tk2dSprite detectionRangeStayIconInstance;
        private tk2dSprite detectionRangeExitIconInstance;
        private tk2dSprite detectionRangeRenderedBlindRangeInstance;
        private tk2dSprite detectionRangeRenderedInstance;
        /// <summary>
        /// Root GameObject of its own rather than a child of the item; its mesh is rebuilt from
        /// batchedSprites on each block or stats change.
        /// </summary>
        private tk2dStaticSpriteBatcher detectionRangeDebugRenderAssetInstance;
        /// <summary>
        /// Cells of the current debug grid, allocated together with the batcher, so it stays null
        /// when showDebug is off.
        /// </summary>
        private System.Collections.Generic.List<tk2dBatchedSprite> batchedSprites;

        protected override void InitComponent()
        {
            gameModel = Singleton<DataManager>.Instance.Get<GameModel>();
            mapModel = Singleton<DataManager>.Instance.Get<MapModel>();
            detectionComponent = GetComponent<DetectionComponent>();
            mapPositionComponent = GetComponent<MapPositionComponent>();
            statsComponent = GetComponent<StatsComponent>();

            if (detectionAlertRangeEnterIcon != null)
            {
                this.detectionRangeEnterIconInstance = GameObject.Instantiate(detectionAlertRangeEnterIcon);
                this.detectionRangeEnterIconInstance.name = "DetectionRangeEnterIcon";
                this.detectionRangeEnterIconInstance.transform.parent = this.transform;

                if (detectionAlertIconAnchor != null)
                {
                    this.detectionRangeEnterIconInstance.transform.position = detectionAlertIconAnchor.position;
                }

                this.detectionRangeEnterIconInstance.gameObject.SetActive(false);
            }

            if (detectionRangeRenderAsset != null)
            {
                detectionRangeRenderedInstance = GameObject.Instantiate(detectionRangeRenderAsset);
                detectionRangeRenderedInstance.name = "DetectionRange";
                detectionRangeRenderedInstance.transform.parent = this.transform;
                detectionRangeRenderedInstance.transform.localPosition = new Vector3(0, 0, -10);
                detectionRangeRenderedInstance.gameObject.SetActive(false);

                detectionRangeRenderedBlindRangeInstance = GameObject.Instantiate(detectionRangeRenderAsset);
                detectionRangeRenderedBlindRangeInstance.name = "BindRange";
                detectionRangeRenderedBlindRangeInstance.transform.parent = this.transform;
                detectionRangeRenderedBlindRangeInstance.transform.localPosition = new Vector3(0, 0, -10);
                detectionRangeRenderedBlindRangeInstance.gameObject.SetActive(false);
            }

            if (showDebug && detectionRangeDebugRenderAsset != null)
            {
                batchedSprites = new System.Collections.Generic.List<tk2dBatchedSprite>();
                // Created without a parent, so it lives at scene root until Attach places it under
                // a building.
                detectionRangeDebugRenderAssetInstance = new GameObject(gameObject.name + " DebugRangeRenderer").AddComponent<tk2dStaticSpriteBatcher>();
                detectionRangeDebugRenderAssetInstance.gameObject.layer = detectionRangeDebugRenderAsset.gameObject.layer;
                detectionRangeDebugRenderAssetInstance.gameObject.SetActive(false);
            }

            if (detectionAlertRangeStayIcon != null)
            {
                this.detectionRangeStayIconInstance = GameObject.Instantiate(detectionAlertRangeStayIcon);
                this.detectionRangeStayIconInstance.name = "DetectionRangeStayIcon";
                this.detectionRangeStayIconInstance.transform.parent = this.transform;

                if (detectionAlertIconAnchor != null)
                {
                    this.detectionRangeStayIconInstance.transform.position = detectionAlertIconAnchor.position;
                }

                // Starts at 0.75 so the looping tween below pulses it between 0.75 and 1.25; on
                // low-end devices the tween is skipped and the icon stays at 0.75.
                detectionRangeStayIconInstance.scale = new Vector3(0.75f, 0.75f, 0.75f);

                if (!Utils.Utils.IsDeviceLowEnd())
                {
                    var parms = new TweenParms();
                    parms.Prop("scale", new Vector3(1.25f, 1.25f, 1.25f));
                    // A loop count of -1 repeats forever, and Yoyo plays each half-second pass
                    // forward and then back.
                    parms.Loops(-1, LoopType.Yoyo);
                    parms.Ease(EaseType.EaseInCirc);
                    HOTween.To(this.detectionRangeStayIconInstance, 0.5f, parms);
                }

                this.detectionRangeStayIconInstance.gameObject.SetActive(false);
            }

            if (detectionAlertRangeExitIcon != null)
            {
                this.detectionRangeExitIconInstance = GameObject.Instantiate(detectionAlertRangeExitIcon);
                this.detectionRangeExitIconInstance.name = "DetectionRangeExitIcon";
                this.detectionRangeExitIconInstance.transform.parent = this.transform;

                if (detectionAlertIconAnchor != null)
                {
                    this.detectionRangeExitIconInstance.transform.position = detectionAlertIconAnchor.position;
                }

                this.detectionRangeExitIconInstance.gameObject.SetActive(false);
            }
        }

        private void OnBlockChanged(object sender, MapPositionEventArgs e)
        {
            UpdateDetectionRange();
        }

        private void OnStatsChanged(object sender, System.EventArgs e)
        {
            UpdateDetectionRange();
        }

        /// <summary>
        /// Rebuilds the debug grid for the item's current block and stats. It is only subscribed
        /// when the batcher exists, which is also when batchedSprites is allocated.
        /// </summary>
        private void UpdateDetectionRange()
        {
            // Integer division, so an odd block width or height drops its remainder, e.g. 65 gives
            // 32.
            var halfNodeWidth = mapModel.Map.blockWidth / 2;
            var halfNodeHeight = mapModel.Map.blockHeight / 2;
            batchedSprites.Clear();

            // Offsets run from detectionRange cells before the item's origin to detectionRange
            // cells past its far edge: with detectionRange 2 and size 1, minIndex is -2, maxIndex
            // 3 and rangeShape 5.
            var minIndex = -statsComponent.detectionRange;
            var maxIndex = statsComponent.detectionRange + statsComponent.size;
            var rangeShape = maxIndex - minIndex;

            // A RangeVO stored under the side length supplies a custom shape whose block
            // coordinates start at 0; adding minIndex moves them onto the same offsets the square
            // loop uses.
            var rangeShapeVO = gameModel.Get<RangeVO>(rangeShape);
            if (rangeShapeVO != null)
            {
                for (int i = 0, l = rangeShapeVO.Blocks.Length; i < l; i++)
                {
                    int x = rangeShapeVO.Blocks[i].X + minIndex;
                    int y = rangeShapeVO.Blocks[i].Y + minIndex;
                    ConstructRange(x, y, halfNodeWidth, halfNodeHeight);
                }
            }
            else
            {
                // Without a shape the whole square is filled: 5 × 5 = 25 cells for the example
                // above, less any blind cells.
                for (var x = minIndex; x < maxIndex; x++)
                {
                    for (var y = minIndex; y < maxIndex; y++)
                    {
                        ConstructRange(x, y, halfNodeWidth, halfNodeHeight);

                    }
                }
            }

            // The batcher is not parented to the item, so its position is recomputed from the
            // item's block, with the item's size and a 0.11 z offset, on every rebuild.
            detectionRangeDebugRenderAssetInstance.transform.position = Singleton<DataManager>.Instance.Get<MapModel>().GetBlockPosition(mapPositionComponent.NodeCoords.X, mapPositionComponent.NodeCoords.Y, statsComponent.size) + new Vector3(0, 0, 0.11f);

            detectionRangeDebugRenderAssetInstance.SetFlag(tk2dStaticSpriteBatcher.Flags.GenerateCollider, false);
            // ToArray hands the batcher its own array, and Build regenerates the mesh from it;
            // changing the list alone does not change what is drawn.
            detectionRangeDebugRenderAssetInstance.batchedSprites = batchedSprites.ToArray();
            detectionRangeDebugRenderAssetInstance.Build();
        }

        /// <summary>
        /// Adds one debug sprite for offset (x, y) unless InBlindRange rejects it. The offset is
        /// projected isometrically: x - y sets the horizontal and x + y the vertical position. With
        /// halfNodeWidth 32 and halfNodeHeight 16, cell (1, 0) lands at (-32, -16); items of size 3
        /// or more are raised by (size / 2 + 1) * halfNodeHeight, so size 3 adds 2 * 16 = 32,
        /// giving (-32, 16).
        /// </summary>
        private void ConstructRange(int x, int y, int halfNodeWidth, int halfNodeHeight)
        {
            if (!InBlindRange(x, y))
            {
                Vector3 position = new Vector3(-(x - y) * halfNodeWidth, -(x + y) * halfNodeHeight + (statsComponent.size >= 3 ? (statsComponent.size / 2 + 1) * halfNodeHeight : 0));

                var batchedSprite = new tk2dBatchedSprite();
                batchedSprite.spriteCollection = detectionRangeDebugRenderAsset.Collection;
                batchedSprite.color = detectionRangeDebugRenderAsset.color;
                batchedSprite.relativeMatrix.SetTRS(position, Quaternion.identity, detectionRangeDebugRenderAsset.transform.localScale);
                batchedSprite.spriteId = detectionRangeDebugRenderAsset.spriteId;
                batchedSprites.Add(batchedSprite);
            }
        }

        /// <summary>
        /// True when both offsets lie in the square from -blindRange up to, but not including,
        /// blindRange + size. A negative blindRange turns the blind zone off; blindRange 0 with
        /// size 1 blinds only (0, 0), the item's own cell.
        /// </summary>
        private bool InBlindRange(int xOffset, int yOffset)
        {
            return (statsComponent.blindRange >= 0 && -statsComponent.blindRange <= xOffset && xOffset < statsComponent.blindRange + statsComponent.size && -statsComponent.blindRange <= yOffset && yOffset < statsComponent.blindRange + statsComponent.size);
        }

        /// <summary>
        /// Detection events are always subscribed; block and stats events are wired only when the
        /// debug batcher exists, because only the debug grid depends on them.
        /// </summary>
        private void OnEnable()
        {
            detectionComponent.DetectionRangeEnter += DetectionComponentRangeEnter;
            detectionComponent.DetectionRangeStay += DetectionComponentRangeStay;
            detectionComponent.DetectionRangeExit += DetectionComponentRangeExit;

            if (detectionRangeDebugRenderAssetInstance != null)
            {
                mapPositionComponent.BlockChanged += OnBlockChanged;
                statsComponent.StatsChanged += OnStatsChanged;
            }
        }

        /// <summary>
        /// Mirrors OnEnable handler for handler, so disabling the component leaves nothing
        /// subscribed.
        /// </summary>
        private void OnDisable()
        {
            detectionComponent.DetectionRangeEnter -= DetectionComponentRangeEnter;
            detectionComponent.DetectionRangeStay -= DetectionComponentRangeStay;
            detectionComponent.DetectionRangeExit -= DetectionComponentRangeExit;

            if (detectionRangeDebugRenderAssetInstance != null)
            {
                mapPositionComponent.BlockChanged -= OnBlockChanged;
                statsComponent.StatsChanged -= OnStatsChanged;
            }
        }

        /// <summary>
        /// Detach runs first to reset the parenting, then the main range sprite and the debug
        /// batcher follow the building's transform; the blind-range sprite and the icons stay under
        /// this item.
        /// </summary>
        public void Attach(BuildingBehaviour building)
        {
            Detach(building);

            if (building != null && detectionRangeRenderedInstance != null)
            {
                detectionRangeRenderedInstance.transform.parent = building.transform;
            }

            if (building != null && showDebug && detectionRangeDebugRenderAssetInstance != null)
            {
                detectionRangeDebugRenderAssetInstance.transform.parent = building.transform;
            }
        }

        /// <summary>
        /// The range sprite goes back under this item only when a building is passed, while the
        /// debug batcher returns to scene root whatever the argument.
        /// </summary>
        public void Detach(BuildingBehaviour building)
        {
            if (building != null && detectionRangeRenderedInstance != null)
            {
                detectionRangeRenderedInstance.transform.parent = this.transform;
            }

            if (showDebug && detectionRangeDebugRenderAssetInstance != null)
            {
                detectionRangeDebugRenderAssetInstance.transform.parent = null;
            }
        }

        /// <summary>
        /// Fades the range sprite over time seconds to color, or to full transparency when
        /// visibility is false, with callback run on completion. Showing first forces the sprite's
        /// current alpha to 0 so it fades in from invisible; hiding starts from whatever colour it
        /// has at that moment.
        /// </summary>
        public void SetDetectionRangeVisivility(bool visibility, float time, Color color, TweenDelegate.TweenCallback callback = null)
        {
            if (detectionRangeRenderedInstance != null)
            {
                TweenParms parms = new TweenParms();

                if (callback != null)
                {
                    parms.OnComplete(callback);
                }

                if (!visibility)
                {
                    color.a = 0;
                }

                parms.Prop("color", color);

                // Odd sizes get one extra unit: size 1 with detectionRange 2 gives 1 + 2 + 1 = 4,
                // and size 2 with detectionRange 2 also gives 4.
                var detectionRange = this.statsComponent.size + this.statsComponent.detectionRange + (this.statsComponent.size % 2 == 0 ? 0 : 1);
                detectionRangeRenderedInstance.scale = new Vector3(detectionRange, detectionRange, 1);
                Color c = detectionRangeRenderedInstance.color;
                if (visibility)
                {
                    c.a = 0;
                }
                detectionRangeRenderedInstance.color = c;
                detectionRangeRenderedInstance.gameObject.SetActive(true);
                // Killing the sprite's running tweens stops an earlier fade, such as a hide still
                // in progress when a new enter arrives, from fighting this one.
                HOTween.Kill(detectionRangeRenderedInstance);
                HOTween.To(detectionRangeRenderedInstance, time, parms);

                // The blind sprite is scaled to half its cell span plus one: size 1 with
                // blindRange 0 gives 1 / 2 + 1 = 1.5. It starts from the same colour as the range
                // sprite and uses the same tween parameters.
                if (statsComponent.blindRange >= 0 && detectionRangeRenderedBlindRangeInstance != null)
                {
                    detectionRange = statsComponent.size + statsComponent.blindRange;
                    float scale = detectionRange / 2f + 1;
                    detectionRangeRenderedBlindRangeInstance.scale = new Vector3(scale, scale, 1);
                    detectionRangeRenderedBlindRangeInstance.color = c;
                    detectionRangeRenderedBlindRangeInstance.gameObject.SetActive(true);
                    HOTween.Kill(detectionRangeRenderedBlindRangeInstance);
                    HOTween.To(detectionRangeRenderedBlindRangeInstance, time, parms);
                }
            }

            if (showDebug && detectionRangeDebugRenderAssetInstance != null)
            {
                // The debug grid just switches on or off, with no fade.
                detectionRangeDebugRenderAssetInstance.gameObject.SetActive(visibility);
            }
        }

        /// <summary>
        /// Switches off the alert icons, the main range sprite and the debug grid immediately,
        /// without any tween.
        /// </summary>
        public void Hide()
        {
            if (detectionRangeEnterIconInstance != null)
            {
                detectionRangeEnterIconInstance.gameObject.SetActive(false);
            }

            if (detectionRangeRenderedInstance != null)
            {
                detectionRangeRenderedInstance.gameObject.SetActive(false);
            }

            if (showDebug && detectionRangeDebugRenderAssetInstance != null)
            {
                detectionRangeDebugRenderAssetInstance.gameObject.SetActive(false);
            }

            if (detectionRangeStayIconInstance != null)
            {
                detectionRangeStayIconInstance.gameObject.SetActive(false);
            }

            if (detectionRangeExitIconInstance != null)
            {
                detectionRangeExitIconInstance.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// On entering range, shows the enter icon and flashes the range: a red fade-in over 0.25 s
        /// whose completion calls HideDetectionRange to fade it out again. The stay and exit icons
        /// are hidden so only one alert icon shows.
        /// </summary>
        private void DetectionComponentRangeEnter(object sender, ItemEventArgs e)
        {
            if (detectionRangeEnterIconInstance != null)
            {
                detectionRangeEnterIconInstance.gameObject.SetActive(true);
            }

            if (detectionRangeRenderedInstance != null)
            {
                // The sound plays only when there is a range sprite to flash.
                SoundManager.i.PlaySound(SoundManager.i.sfx_select_bastion);
                SetDetectionRangeVisivility(true, 0.25f, Color.red, HideDetectionRange);
            }

            if (showDebug && detectionRangeDebugRenderAssetInstance != null)
            {
                detectionRangeDebugRenderAssetInstance.gameObject.SetActive(true);
            }

            if (detectionRangeStayIconInstance != null)
            {
                detectionRangeStayIconInstance.gameObject.SetActive(false);
            }

            if (detectionRangeExitIconInstance != null)
            {
                detectionRangeExitIconInstance.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Fade-out half of the enter flash: white with alpha forced to 0 by the visibility flag,
        /// and no callback, so the flash ends here.
        /// </summary>
        private void HideDetectionRange()
        {
            SetDetectionRangeVisivility(false, 0.25f, Color.white, null);
        }

        private void DetectionComponentRangeStay(object sender, ItemEventArgs e)
        {
            if (detectionRangeEnterIconInstance != null)
            {
                detectionRangeEnterIconInstance.gameObject.SetActive(false);
            }

            // Stay can fire repeatedly; the activeSelf check skips re-activating an icon that is
            // already showing.
            if (detectionRangeStayIconInstance != null && !detectionRangeStayIconInstance.gameObject.activeSelf)
            {
                detectionRangeStayIconInstance.gameObject.SetActive(true);
            }

            if (detectionRangeExitIconInstance != null)
            {
                detectionRangeExitIconInstance.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Leaves only the exit icon visible; the range sprite is left to finish its own fade.
        /// </summary>
        private void DetectionComponentRangeExit(object sender, ItemEventArgs e)
        {
            if (detectionRangeEnterIconInstance != null)
            {
                detectionRangeEnterIconInstance.gameObject.SetActive(false);
            }

            if (detectionRangeStayIconInstance != null)
            {
                detectionRangeStayIconInstance.gameObject.SetActive(false);
            }

            if (detectionRangeExitIconInstance != null)
            {
                detectionRangeExitIconInstance.gameObject.SetActive(true);
            }
        }
    }
}
