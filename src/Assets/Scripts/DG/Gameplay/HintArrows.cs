/*
 * Owns two hint arrows: one placed in world space and one hung under a named UI object. Both are
 * created hidden in Awake and reached through the static Instance. A Show call kills any running
 * tween on its arrow, places and reveals the arrow, then starts an endless yoyo bob of 40 units
 * over 0.7 seconds. The Hide methods kill that tween and hide the arrow again.
 */
using DG.Data;
using Holoville.HOTween;
using UnityEngine;

namespace DG.Gameplay
{
    public class HintArrows : MonoBehaviour
    {
        private GameObject UIArrow;
        private GameObject GameArrow;

        public static HintArrows Instance;

        public HintArrows()
        {
        }

        void Awake()
        {
            HintArrows.Instance = this;
            this.Init();
        }

        void Init()
        {
            this.UIArrow = (GameObject)Instantiate(DungeonGameResources.Load(DungeonGameResources.ResourceType.Paths, "UIArrow"));
            this.UIArrow.name = "UIHintArrow";
            this.UIArrow.SetActive(false);
            this.GameArrow = (GameObject)Instantiate(DungeonGameResources.Load(DungeonGameResources.ResourceType.Paths, "GameArrow"));
            this.GameArrow.name = "GameHintArrow";
            this.GameArrow.SetActive(false);
        }

        public void ShowGameArrow(Vector3 position)
        {
            // Killing first stops an earlier bob, whose end point came from the old position, from
            // fighting the new one.
            HOTween.Kill(GameArrow.transform);
            this.GameArrow.transform.position = position;
            this.GameArrow.SetActive(true);
            TweenParms parms = new TweenParms();
            parms.Prop("position", GameArrow.transform.position + new Vector3(0, 40, 0));
            parms.Ease(EaseType.EaseInSine);
            parms.Loops(-1, LoopType.Yoyo);
            HOTween.To(GameArrow.transform, 0.7f, parms);
        }

        public void ShowUIArrow(Vector3 position, string parent, int rotation, bool animated, string layer)
        {
            // A null or empty layer name falls back to HUDLayer. The layer is applied even when
            // the parent lookup below fails.
            if(layer == null || layer == string.Empty)
            {
                this.UIArrow.layer = LayerMask.NameToLayer("HUDLayer");
            }
            else
            {
                this.UIArrow.layer = LayerMask.NameToLayer(layer);
            }

            // When no object has the given name, the method returns and only the layer has
            // changed.
            if(GameObject.Find(parent) == null)
            {
                return;
            }

            HOTween.Kill(UIArrow.transform);
            this.UIArrow.transform.parent = GameObject.Find(parent).transform;

            this.UIArrow.transform.localEulerAngles = new Vector3(0, 0, rotation);
            this.UIArrow.transform.localPosition = position;
            this.UIArrow.SetActive(true);
            animated = true;
            if (animated)
            {
                int x = 0, y = 0;
                // The bob runs along local y for rotations 0 and 180 and along local x for any
                // other value; for example, 90 gives a 40-unit shift in x.
                if (rotation == 0 || rotation == 180)
                {
                    x = 0;
                    y = 40;
                }
                else
                {
                    x = 40;
                    y = 0;
                }
                TweenParms parms = new TweenParms();
                parms.Prop("localPosition", UIArrow.transform.localPosition + new Vector3(x, y, 0));
                parms.Ease(EaseType.EaseInSine);
                parms.Loops(-1, LoopType.Yoyo);
                HOTween.To(UIArrow.transform, 0.7f, parms);
            }
        }

        public void HideUIArrow()
        {
            // The null check covers calls made before Init has created the arrow.
            if (UIArrow != null)
            {
                HOTween.Kill(UIArrow.transform);
                this.UIArrow.SetActive(false);
            }
        }

        public void HideGameArrow()
        {
            if (GameArrow != null)
            {
                HOTween.Kill(GameArrow.transform);
                this.GameArrow.SetActive(false);
            }
        }
    }
}
