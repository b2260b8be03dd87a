/*
 * Wraps one pooled path tile at a map cell. The constructor spawns the prefab for the no-direction
 * shape, sets its sorting orders and indexes its child sprites. UpdateDirections stores new
 * N/W/S/E flags, and UpdateVisual turns them into a shape id and a rotation that pick PathVO
 * sprite names for the main sprites. In Editable state the main sprites are hidden and
 * UpdateVisual does nothing, while ShowPlus and ShowMinus reuse main sprite 0 as an edit marker.
 * The bounce and colour methods act on the whole object through HOTween and AssetsColoration.
 */
using System;
using System.Collections.Generic;
using DG.Core;
using DG.Gameplay;
using DG.Model;
using DG.Utils;
using DG.VO;
using Zenrorel.Core;
using PridaTor.AI.PathFinding;
using PridaTor.Utils.Pooling;
using UnityEngine;

namespace DG.Gameplay
{
    public class Path
    {
        private GameObject gameObject;

        private GameModel gameModel;

        /// <summary>
        /// Editable hides the main sprites and turns UpdateVisual into a no-op; only SetEditable
        /// changes this field.
        /// </summary>
        private PathState state;

        public Directions.Direction Directions { get; private set; }
        public PathVO PathData { get; private set; }

        private tk2dSprite groundAsset;
        private List<tk2dSprite> assets;
        /// <summary>
        /// Main sprites keyed by the number after the MainSprite prefix. UpdateVisual addresses
        /// them by visual index, and ShowPlus and ShowMinus use key 0.
        /// </summary>
        private Dictionary<int, tk2dSprite> mainAssets;

        private static string assetsObjectName = "Assets";
        private static string mainSpriteName = "MainSprite";

        private static string defaultPathName = "Path";

        public enum PathState
        {
            Normal,
            Editable
        }

        public Path(int layer, int x, int y)
        {
            // Starting with no directions makes the first lookup resolve path id 6, for both the
            // PathVO and the prefab.
            Directions = DG.Utils.Directions.Direction.None;
            this.gameModel = Singleton<DataManager>.Instance.Get<GameModel>();

            this.state = PathState.Normal;

            int pathId = ComputePathIdByDirections();
            this.PathData = this.gameModel.Get<PathVO>(pathId);
            PrefabModel prefabs = Singleton<DataManager>.Instance.Get<PrefabModel>();

            GameObject prefab = prefabs.PathPrefabs[pathId];

            // Spawned from the Paths pool and named from the coordinates, so x 3 and y 2 gives
            // Path3x2.
            this.gameObject = PoolManager.Get("Paths").Spawn(prefab);
            this.gameObject.name = defaultPathName + x + "x" + y;
            this.gameObject.transform.position = Singleton<DataManager>.Instance.Get<MapModel>().GetBlockPosition(x, y, 1);

            // Sorting orders come from 69*y+x. For x 3 and y 2 that base is 141, so LeftFace gets
            // 142, RightFace 143 and MainSprite0 4904. The added 4761 keeps MainSprite0 above both
            // faces for non-negative coordinates.
            this.gameObject.transform.Find("Assets/MainSprite0").GetComponent<tk2dSprite>().SortingOrder = 4761 + (69 * y + x) + 2;
            this.gameObject.transform.Find("Assets/LeftFace").GetComponent<tk2dSprite>().SortingOrder = 69 * y + x + 1;
            this.gameObject.transform.Find("Assets/RightFace").GetComponent<tk2dSprite>().SortingOrder = 69 * y + x + 2;

            this.gameObject.SetActive(false);

            Transform assetsObject = this.gameObject.transform.Find(assetsObjectName);
            int children = assetsObject.childCount;

            this.assets = new List<tk2dSprite>();
            this.mainAssets = new Dictionary<int, tk2dSprite>();
            for (int i = 0; i < children; i++)
            {
                tk2dSprite asset = assetsObject.GetChild(i).GetComponent<tk2dSprite>();
                // A MainSprite child is hidden and stored under the integer after the prefix, so
                // MainSprite2 gets key 2. A non-numeric suffix makes int.Parse throw, and a
                // repeated number makes Dictionary.Add throw. Main sprites also go into assets, as
                // every child does.
                if (asset.name.StartsWith(mainSpriteName))
                {
                    asset.gameObject.SetActive(false);
                    int index = int.Parse(asset.name.Substring(mainSpriteName.Length));
                    this.mainAssets.Add(index, asset);
                }
                if (asset.name == "Ground")
                {
                    this.groundAsset = asset;
                }
                this.assets.Add(asset);
            }

            UpdateVisual();
        }

        public void SetEditable(bool editable)
        {
            // Acts only on a real change of state, so repeated calls with the same value do
            // nothing. Leaving Editable shows the main sprites as they were, without calling
            // UpdateVisual.
            if (editable && this.state != PathState.Editable)
            {
                ShowMainAssets(false);
                this.state = PathState.Editable;
            }
            else if (!editable && this.state != PathState.Normal)
            {
                ShowMainAssets(true);
                this.state = PathState.Normal;
            }
        }

		public void SetVisibility(bool visibility)
        {
            if (this.gameObject != null)
            {
                this.gameObject.SetActive(visibility);
		    }
		}

        public void BounceUp()
        {
            // Scale is reset to 1 first, so a bounce started mid-tween still peaks at 1.1 in x and
            // y. Two yoyo loops of 0.1 seconds grow the object and bring it back, while z keeps
            // its current value.
            gameObject.transform.localScale = new Vector3(1, 1, 1);
            Holoville.HOTween.TweenParms p_params = new Holoville.HOTween.TweenParms();
            p_params.Prop("localScale", new Vector3(1.1f, 1.1f, gameObject.transform.localScale.z));
            p_params.Loops(2, Holoville.HOTween.LoopType.Yoyo);
            p_params.Ease(Holoville.HOTween.EaseType.EaseInOutSine);
            Holoville.HOTween.HOTween.To(gameObject.transform, (float)0.1, p_params);
        }

        public void BounceDown()
        {
            gameObject.transform.localScale = new Vector3(1, 1, 1);
            Holoville.HOTween.TweenParms p_params = new Holoville.HOTween.TweenParms();
            p_params.Prop("localScale", new Vector3(1.1f, 1.1f, gameObject.transform.localScale.z));
            // Unlike BounceUp, this adds a completion callback that snaps the scale back to
            // exactly 1.
            p_params.OnComplete(OnBounceDownComplete);
            p_params.Ease(Holoville.HOTween.EaseType.EaseInOutSine);
            p_params.Loops(2, Holoville.HOTween.LoopType.Yoyo);
            Holoville.HOTween.HOTween.To(gameObject.transform, (float)0.1, p_params);
        }

        private void OnBounceDownComplete(Holoville.HOTween.TweenEvent p_callbackData)
        {
            gameObject.transform.localScale = new Vector3(1, 1, 1);
        }

        private int ComputePathIdByDirections()
        {
            // Directions are read as bit flags: N 1, W 2, S 4, E 8. The id groups the shape: 4 for
            // all four, 3 for any three, 2 for two adjacent sides, 1 for two opposite sides, 5 for
            // one and 6 for none. For example, N|S (value 5) gives id 1.
            int pathId;
            bool N = ((1 & (int)this.Directions) == 1);
            bool W = ((2 & (int)this.Directions) == 2);
            bool S = ((4 & (int)this.Directions) == 4);
            bool E = ((8 & (int)this.Directions) == 8);
            if (N && W && S && E)
            {
                pathId = 4;
            }
            else if ((N && W && S) || (N && W && E) || (N && S && E) || (W && S && E))
            {
                pathId = 3;
            }
            else if ((N && W) || (N && E) || (W && S) || (S && E))
            {
                pathId = 2;
            }
            else if ((N && S) || (W && E))
            {
                pathId = 1;
            }
            else if (N || W || S || E)
            {
                pathId = 5;
            }
            else
            {
                pathId = 6;
            }
            return pathId;
        }

        public int ComputePathRotationByDirections()
        {
            // Every branch assigns a value, so the result is always 0 to 3 and indexes a visual's
            // Sprites array. Traced examples: N|W gives 3, N|S gives 1, N|E gives 2, W|S|E gives
            // 1, W alone or W|E gives 0, and N|W|E takes the N|W branch and gives 3.
            int rotation = -1;
			
            bool N = ((1 & (int)this.Directions) == 1);
            bool W = ((2 & (int)this.Directions) == 2);
            bool S = ((4 & (int)this.Directions) == 4);
            bool E = ((8 & (int)this.Directions) == 8);

            if (N)
            {
                if (W)
                {
                    if (S) { rotation = 0; }
                    else { rotation = 3; }
                }
                else if (S)
                {
                    if (E) { rotation = 2; }
                    else { rotation = 1; }
                }
                else if (E) { rotation = 2; }
                else { rotation = 3; }
            }
            else if (W)
            {
                if (S)
                {
                    if (E) { rotation = 1; }
                    else { rotation = 0; }
                }
                else { rotation = 0; }
            }
            else if (S)
            {
                rotation = 1;
            }
            else if (E)
            {
                rotation = 2;
            }
            else
            {
                rotation = 0;
            }

            return rotation;
        }

        public void UpdateDirections(Directions.Direction directions)
        {
            this.Directions = directions;
            this.UpdateVisual();
        }

        public void UpdateVisual()
        {
            // for onlyPathDown (state == Editable) stop this method doing nothing

            if(state != PathState.Editable)
            {

            int pathId = this.ComputePathIdByDirections();
            PathData = this.gameModel.Get<PathVO>(pathId);

            // All children are shown and then the main sprites are hidden, so main sprites beyond
            // the visual count stay hidden while UpdateSprite re-shows the rest.
            ShowAllAssets(true);
            ShowMainAssets(false);

            int rotation = ComputePathRotationByDirections();
            // Each visual i needs a mainAssets key i and at least rotation+1 sprite names;
            // otherwise the indexers throw.
            int sprites = this.PathData.Visuals.Length;
            for (int i = 0; i < sprites; i++)
            {
                UpdateSprite(this.PathData.Visuals[i].Sprites[rotation], i);
            }
            }
        }

        private void ShowMainAssets(bool visibility)
        {
            foreach (KeyValuePair<int, tk2dSprite> kvp in this.mainAssets)
            {
                if (kvp.Value != null)
                {
                    kvp.Value.gameObject.SetActive(visibility);
                }
            }
        }

        private void ShowAllAssets(bool visibility)
        {
            int assetsLength = this.assets.Count;
            for (int i = 0; i < assetsLength; i++)
            {
                if (this.assets[i] != null && this.assets[i].gameObject != null)
                {
                    this.assets[i].gameObject.SetActive(visibility);
                }
            }
        }

        private void UpdateSprite(string spriteName, int i)
        {
            // The dictionary indexer throws on a missing key before this check runs. The check
            // only skips entries that are null or destroyed.
            if (this.mainAssets[i] != null)
            {
                this.mainAssets[i].SetSprite(spriteName);
                this.mainAssets[i].gameObject.SetActive(true);
            }
        }

        public void ResetColor()
        {
            this.SetColor(Color.white);
        }

        /// <summary>
        /// SetColor and SetBlinkColor differ only in the flag passed to
        /// AssetsColoration.ColorGameObject, which is given the whole path object.
        /// </summary>
        public void SetColor(Color color)
        {
            AssetsColoration.ColorGameObject(this.gameObject, color, false);
        }

        public void SetBlinkColor(Color color)
        {
            AssetsColoration.ColorGameObject(this.gameObject, color, true);
        }

        public void ShowPlus(bool visibility)
        {
            // Works only in Editable state. The whole path gets a half-transparent tint, then main
            // sprite 0 is set back to white and switched to the edit-top sprite.
            if (this.state == PathState.Editable)
            {
                this.SetColor(new Color(0.84f, 0.65f, 0.44f, 0.5f));
                this.mainAssets[0].color = (Color.white);
                this.mainAssets[0].SetSprite("block_edit_top");
                this.mainAssets[0].gameObject.SetActive(visibility);
            }
        }

        public void ShowMinus(bool visibility)
        {
            // Clears the tint to white and puts the remove sprite on main sprite 0; outside
            // Editable, both Show methods do nothing.
            if (this.state == PathState.Editable)
            {
                this.ResetColor();
                this.mainAssets[0].SetSprite("block_remove");
                this.mainAssets[0].gameObject.SetActive(visibility);
            }
        }
    }
}
