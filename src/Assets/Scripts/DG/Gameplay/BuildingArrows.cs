/*
 * Keeps one reusable set of placement arrows and ground markers and moves it onto whichever
 * building it is attached to. Awake publishes the component as the static Instance and builds the
 * arrows object from the Paths resources. Attach re-parents that object under a building, spreads
 * the four arrows by building size and picks the 3x3 or 4x4 ground pair. UpdateGround then shows
 * red, green or neither of that pair. Detach and Reset unparent the object and pass it to MoveOut
 * rather than destroying it, so it can be attached again later.
 */
using Zenrorel.Core;
using UnityEngine;
using DG.Data;
using DG.Model;
using DG.VO;
using DG.Utils;

namespace DG.Gameplay
{
    public class BuildingArrows : MonoBehaviour
    {
        private GameObject arrows;
        /* Arrows */
        private Transform arrowW;
        private Transform arrowE;
        private Transform arrowS;
        private Transform arrowN;
        /* Grounds */
        private tk2dStaticSpriteBatcher groundMediumRed;
        private tk2dStaticSpriteBatcher groundMediumGreen;
        private tk2dStaticSpriteBatcher groundSmallRed;
        private tk2dStaticSpriteBatcher groundSmallGreen;

        /* States */
        private tk2dStaticSpriteBatcher groundGreen;
        private tk2dStaticSpriteBatcher groundRed;

        /// <summary>
        /// Set in Awake; if several instances wake, the last one wins.
        /// </summary>
        public static BuildingArrows Instance;

        private static int defaultArrowOffset = 64;

        void Awake()
        {
            BuildingArrows.Instance = this;
            this.Init();
            this.Reset();
        }
        void Init ()
        {
            this.arrows = (GameObject)Instantiate(DungeonGameResources.Load(DungeonGameResources.ResourceType.Paths, "Arrows"));
            this.arrows.name = "Arrows";

            this.arrowW = arrows.transform.Find("ArrowW");
            this.arrowE = arrows.transform.Find("ArrowE");
            this.arrowS = arrows.transform.Find("ArrowS");
            this.arrowN = arrows.transform.Find("ArrowN");

            // The prefab must contain these four children with tk2dStaticSpriteBatcher components,
            // since a missing child makes Find return null and the GetComponent call throw.
            this.groundMediumGreen = arrows.transform.Find("4x4Green").GetComponent<tk2dStaticSpriteBatcher>();
            this.groundMediumRed = arrows.transform.Find("4x4Red").GetComponent<tk2dStaticSpriteBatcher>();
            this.groundSmallGreen = arrows.transform.Find("3x3Green").GetComponent<tk2dStaticSpriteBatcher>();
            this.groundSmallRed = arrows.transform.Find("3x3Red").GetComponent<tk2dStaticSpriteBatcher>();

            this.groundSmallRed.gameObject.SetActive(false);
            this.groundSmallGreen.gameObject.SetActive(false);
            this.groundMediumGreen.gameObject.SetActive(false);
            this.groundMediumRed.gameObject.SetActive(false);
        }

        public void Attach(BuildingBehaviour building)
        {
            // Detaching first returns the arrows to the unparented state, so a null building, or
            // one without BuildingData, leaves them detached.
            this.Detach();
            if (building != null && building.BuildingData != null)
            {
                // Init runs again only if the arrows object was destroyed after Awake, because
                // Unity's null check treats a destroyed object as null.
                if (arrows == null)
                {
                    this.Init();
                }
                this.arrows.transform.parent = building.transform;
                this.arrows.transform.localPosition = Vector3.zero;
                this.arrows.transform.localScale = new Vector3(1, 1, 1);

                // Offsets grow by 64 units per size step, and z is half of x, so size 3 gives x
                // 192 and z 96. Size 1 is special-cased to 90 and 45 instead of 64 and 32.
                int buildingSize = building.BuildingData.Size;
                int xOffset = BuildingArrows.defaultArrowOffset * buildingSize;
                int zOffset = xOffset / 2;
                if (buildingSize == 1)
                {
                    xOffset = 90;
                    zOffset = 45;
                }

                // W and E sit on one diagonal and S and N on the other; each arrow keeps its own
                // prefab z.
                this.arrowW.localPosition = new Vector3(-xOffset, -zOffset, this.arrowW.localPosition.z);
                this.arrowE.localPosition = new Vector3(xOffset, zOffset, this.arrowE.localPosition.z);
                this.arrowS.localPosition = new Vector3(xOffset, -zOffset, this.arrowS.localPosition.z);
                this.arrowN.localPosition = new Vector3(-xOffset, zOffset, this.arrowN.localPosition.z);

                // Only size 4 uses the 4x4 markers; every other size, 1 included, uses the 3x3
                // pair.
                if(building.BuildingData.Size == 4)
                {
                    this.groundGreen = this.groundMediumGreen;
                    this.groundRed = this.groundMediumRed;
                }
                else
                {
                    this.groundGreen = this.groundSmallGreen;
                    this.groundRed = this.groundSmallRed;
                }

                // Markers left over from a previous attachment are hidden, so UpdateGround can
                // show only the newly chosen pair.
                this.groundSmallRed.gameObject.SetActive(false);
                this.groundSmallGreen.gameObject.SetActive(false);
                this.groundMediumGreen.gameObject.SetActive(false);
                this.groundMediumRed.gameObject.SetActive(false);
            }
        }

        public void Detach()
        {
            this.Reset();
        }

        void Reset ()
        {
            if (this.arrows != null)
            {
                this.arrows.transform.parent = null;
                this.arrows.transform.MoveOut();
            }
        }

        /// <summary>
        /// Needs an earlier Attach with BuildingData, because groundGreen and groundRed are
        /// assigned only there. An invalid position shows red whatever isVisible is. A valid
        /// position shows green only when isVisible is true, and otherwise both markers are hidden.
        /// </summary>
        public void UpdateGround(bool validPosition, bool isVisible)
        {
            if (!validPosition)
            {
                this.groundRed.gameObject.SetActive(true);
                this.groundGreen.gameObject.SetActive(false);
            }
            else if (isVisible)
            {
                this.groundRed.gameObject.SetActive(false);
                this.groundGreen.gameObject.SetActive(true);
            }
            else
            {
                this.groundRed.gameObject.SetActive(false);
                this.groundGreen.gameObject.SetActive(false);
            }
        }
    }
    
}
