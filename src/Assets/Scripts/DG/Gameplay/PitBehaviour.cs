/*
 * Sets up a resource pit on the map. Awake caches the map model and PitsComponent. Init loads the
 * sprite collection named in PitVO, sets the sprite, stores the data, node coordinates and collect
 * times, initialises stats, and starts PitsComponent with the map block's remaining time.
 * CheckCollect later hands the stored collect window to PitsComponent.
 */
using UnityEngine;
using DG.Gameplay.Items.Pits;
using DG.VO;
using Holoville.HOTween;
using PridaTor.AI.PathFinding;
using Zenrorel.Core;
using DG.Core;
using DG.Model;
using DG.DataStructures;

namespace DG.Gameplay
{
    public class PitBehaviour : ItemBehaviour
    {
        public tk2dSprite sprite;
        
        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>The data.</value>
        public PitVO PitData { get; set; }

        // Game resources model
        private MapModel mapModel;

        public override int SortingOrder
        {
            // Pits always report sorting order 0, unlike buildings, whose order comes from their
            // main sprite.
            get { return 0; }
        }

        private PitsComponent pitComponent;
        private int time;
        private int startCollectTime;
        private int endCollectTime;
        
        /// <summary>
        /// Awake this instance.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            mapModel = DataManager.Instance.Get<MapModel>();
            pitComponent = GetComponent<PitsComponent>();
        }

        #region public methods
        
        public void Init(PitVO pitData, int time, int startCollectTime, int endCollectTime, string ownerId, INode node, MapBlockPit pit)
        {
            // The collection is loaded by the name stored in PitVO and must exist for SetSprite to
            // find the sprite.
            tk2dSpriteCollectionData spriteCollection = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(pitData.SpriteCollection);
            sprite.SetSprite(spriteCollection, pitData.SpriteName);
            // Scale is reset to 1 on x and y with 0 on z.
            sprite.scale = new Vector3(1, 1, 0);

            PitData = pitData;
            MapPositionComponent.NodeCoords = node.Coords;

            this.time = time;
            this.startCollectTime = startCollectTime;
            this.endCollectTime = endCollectTime;
            StatsComponent.InitStats(pitData, ownerId);
       
            // Only the map block's remaining time reaches PitsComponent here; the collect window
            // waits for CheckCollect.
            pitComponent.Init(pit.RemainingTime);
        }

        public void CheckCollect()
        {
            // A start time of 0 or below skips the call, so PitsComponent is not asked to resume.
            if (startCollectTime > 0)
            {
                pitComponent.CheckResumeCollect(startCollectTime, endCollectTime);
            }
        }

        #endregion
    }
}
