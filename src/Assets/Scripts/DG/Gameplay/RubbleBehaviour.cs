/*
 * Places a rubble obstacle on the map and controls its colour. Awake caches MapPositionComponent
 * and the map model. Init sets the sprite, data and node coordinates, starts the RubbleComponent
 * with -1 and restores the base colour. PlayHighlight pulses the sprite toward grey without end,
 * and ResetColor sets the colour from RubbleVO again.
 */
using UnityEngine;
using DG.Gameplay.Items.Pits;
using DG.VO;
using PridaTor.AI.PathFinding;
using Zenrorel.Core;
using DG.Core;
using DG.Model;
using Holoville.HOTween;
using DG.DataStructures;

namespace DG.Gameplay
{
    /// <summary>
    /// It derives from DGBehaviour rather than ItemBehaviour, so it looks up its own
    /// MapPositionComponent in Awake.
    /// </summary>
    public class RubbleBehaviour : DGBehaviour
    {
        public tk2dSprite sprite;
        
        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>The data.</value>
        public RubbleVO RubbleData { get; set; }

        /// <summary>
        /// Gets or sets the map position component.
        /// </summary>
        /// <value>The map position component.</value>
		public MapPositionComponent MapPositionComponent { get; private set; }
        
        // Game resources model
        private MapModel mapModel;
        
        /// <summary>
        /// Awake this instance.
        /// </summary>
        protected void Awake()
        {
            MapPositionComponent = GetComponent<MapPositionComponent>();
            mapModel = DataManager.Instance.Get<MapModel>();
        }

        #region public methods

        public void Init(RubbleVO rubbleData, string ownerId, INode node, MapBlockRubble rubble)
        {
            sprite.SetSprite(rubbleData.SpriteName);
            RubbleData = rubbleData;
            MapPositionComponent.NodeCoords = node.Coords;
            
            // The GameObject must carry a RubbleComponent; the lookup is not null-checked.
            gameObject.GetComponent<RubbleComponent>().StartDestruction(-1);
            ResetColor();
        }

        public void ResetColor()
        {
            // SpriteColor must hold at least three values, used as red, green and blue; alpha
            // stays 1.
            sprite.color = new Color(RubbleData.SpriteColor[0], RubbleData.SpriteColor[1], RubbleData.SpriteColor[2]);
        }
        
        public void PlayHighlight()
        {
            // Killing earlier tweens on the sprite first stops repeated highlights from stacking.
            HOTween.Kill(sprite);
            TweenParms parms = new TweenParms();
            parms.Prop("color", new Color(0.75f, 0.75f, 0.75f));
            // A loop count of -1 makes the tween repeat indefinitely, with Yoyo moving it back and
            // forth between the current colour and 0.75 grey every 0.7 seconds.
            parms.Loops(-1, LoopType.Yoyo);
            HOTween.To(sprite, 0.7f, parms);
        }

        #endregion
    }
}
