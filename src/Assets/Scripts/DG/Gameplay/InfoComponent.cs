/*
 * Shows a building's name and level while it is selected, and opens a detail popup from the shared
 * info button. Enable moves the shared building label onto the building, fills it and the menu's
 * info label, hooks the button and plays a short bounce. Disable reverses each of these steps.
 * BounceUp briefly scales up each known child of the building in turn, skipping any that are
 * absent.
 */
using DG.Gameplay.Items.BuildingComponent;
using UnityEngine;
using Holoville.HOTween;
using DG.Core;
using DG.Utils;
using Zenrorel.Core;
using DG.Model;
using DG.UI.Panels;
using DG.VO;
using DG.UI;

namespace DG.Gameplay
{
    [RequireComponent(typeof(BuildingMainComponent))] 
    public class InfoComponent : DGBehaviour
    {
        private tk2dUIItem infoButton;
        private tk2dTextMesh infoLabel;

        private BuildingVO buildingData;

        /// <summary>
        /// Optional anchor; when set, Enable re-parents the shared building label here.
        /// </summary>
        public Transform LabelPosition;

        tk2dTextMesh buildingLabel;

        StatsComponent statsComponent;
        BuildingBehaviour buildingBehavior;

        private BuildingInfoPanelBehaviour buildingPanel;

        private void Start()
        {
            statsComponent = gameObject.GetComponent<StatsComponent>();
            buildingBehavior = gameObject.GetComponent<BuildingBehaviour>();

            buildingData = buildingBehavior.BuildingData;
            infoButton = GameObject.Find("BuildingMenu").GetComponent<BuildingMenu>().infoButton;
            infoLabel = GameObject.Find("BuildingMenu/InfoLabel").GetComponent<tk2dTextMesh>();
            buildingLabel = GameObject.Find("BuildingMenu").GetComponent<BuildingMenu>().buildingLabel;
            // Sorting order 12000 keeps the shared label drawn above the building's sprites.
            buildingLabel.SortingOrder = 12000;
        }

        

        private void ShowInfoPanel()
        {
            // The popup receives the building, its level and the sprite id of Assets/MainSprite0
            // so it can draw the building's current look.
            buildingPanel = ((GameObject)(Instantiate(Resources.Load("Prefabs/Popups/BuildingInfoPanel")))).GetComponent<BuildingInfoPanelBehaviour>();

            Transform towerAssets = gameObject.transform.Find("Assets").Find("MainSprite0");
            tk2dSprite assetSprite = towerAssets.GetComponent<tk2dSprite>();

            buildingPanel.setData(buildingBehavior, statsComponent.level, assetSprite.spriteId);

            // The title adds the level in brackets, for example "Name (Level 3)" when the
            // localized stat word reads "Level".
            string title = buildingData.LocalizedName() + " (" + Language.Get("WF_STAT_NAME_1") + " " + statsComponent.level + ")";
            PopupManager.Instance.ShowPopup("LargePopup", PopupManager.PopupButton.Close, title, buildingPanel.gameObject, new Color());
        }

        public void Enable()
        {
            if (LabelPosition)
            {
                buildingLabel.transform.parent = LabelPosition;
                // z of -10 places the label in front of the building after re-parenting.
                buildingLabel.transform.localPosition = new Vector3(0, 0, -10);
            }

            infoButton.gameObject.SetActive(true);

            string info;
            string name;

            // For buildings above level 0 the label shows the level, and the on-building label
            // breaks it onto a second line. Otherwise only the name is shown, and buildingData is
            // looked up by objectId if Start left it null.
            if (statsComponent.level > 0)
            {
                info = buildingData.LocalizedName() + "\n(" + Language.Get("WF_STAT_NAME_1") + " " + statsComponent.level + ")";
                name = buildingData.LocalizedName() + " (" + Language.Get("WF_STAT_NAME_1") + " " + statsComponent.level + ")";
            }
            else if (buildingData != null)
            {
                info = buildingData.LocalizedName();
                name = info;
            }
            else
            {
                buildingData = DataManager.Instance.Get<GameModel>().Get<BuildingVO>(objectId);
                info = buildingData.LocalizedName();
                name = info;
            }

            infoLabel.text = name;
            buildingLabel.text = info;

            buildingLabel.gameObject.SetActive(true);

            // Each Enable adds one click handler, which Disable removes, so the two calls must
            // stay paired.
            infoButton.OnClick += ShowInfoPanel;

            BounceUp();
        }

        public void Disable()
        {

            if (GetComponent<BuildingMainComponent>().BuildingMenu != null)
            {
                // Returns the shared label to the BuildingMenu so that it does not stay attached
                // to this building.
                buildingLabel.transform.parent = GetComponent<BuildingMainComponent>().BuildingMenu.transform;
            }


            if (infoButton != null)
            {
                infoButton.gameObject.SetActive(false);
                infoButton.OnClick -= ShowInfoPanel;
            }

            infoLabel.text = string.Empty;
            buildingLabel.text = string.Empty;

            buildingLabel.gameObject.SetActive(false);
            // Resets the label's scale to 2 for its next use.
            buildingLabel.gameObject.transform.localScale = new Vector3(2, 2, 2);
        }

        public void BounceUp()
        {
            // Each tween runs 0.1 s twice in yoyo mode, going up and back for 0.2 s in all. Every
            // target is reset to scale 1 first so a new bounce never starts from a mid-tween size,
            // and z keeps its value.
            Transform trans;

            trans = gameObject.transform.Find("Assets");
            if (trans != null)
            {
                trans.localScale = new Vector3(1, 1, 1);
                TweenParms parms = new TweenParms();
                // The building art grows 5%, while the labels and overlays below grow 10%.
                parms.Prop("localScale", new Vector3(1.05f, 1.05f, trans.localScale.z));
                parms.Loops(2, LoopType.Yoyo);
                parms.Ease(EaseType.EaseInOutSine);
                HOTween.To(trans, 0.1f, parms);
            }


            trans = gameObject.transform.Find("NameLabel");
            if (trans != null)
            {
                // Only the name label has its running tweens killed before a new one starts.
                HOTween.Kill(trans);
                trans.localScale = new Vector3(1, 1, 1);
                TweenParms parms = new TweenParms();
                parms.Prop("localScale", new Vector3(1.1f, 1.1f, trans.localScale.z));
                parms.Loops(2, LoopType.Yoyo);
                parms.Ease(EaseType.EaseInOutSine);
                HOTween.To(trans, 0.1f, parms);
            }

            trans = gameObject.transform.Find("TimeLabel");
            if (trans != null)
            {
                trans.localScale = new Vector3(1, 1, 1);
                TweenParms parms = new TweenParms();
                parms.Prop("localScale", new Vector3(1.1f, 1.1f, trans.localScale.z));
                parms.Loops(2, LoopType.Yoyo);
                parms.Ease(EaseType.EaseInOutSine);
                HOTween.To(trans, 0.1f, parms);
            }


            trans = gameObject.transform.Find("Arrows");
            if (trans != null)
            {
                trans.localScale = new Vector3(1, 1, 1);
                TweenParms parms = new TweenParms();
                parms.Prop("localScale", new Vector3(1.1f, 1.1f, trans.localScale.z));
                parms.Loops(2, LoopType.Yoyo);
                parms.Ease(EaseType.EaseInOutSine);
                HOTween.To(trans, 0.1f, parms);
            }

            trans = gameObject.transform.Find("ConstructionOverlay");
            if (trans != null)
            {
                trans.localScale = new Vector3(1, 1, 1);
                TweenParms parms = new TweenParms();
                parms.Prop("localScale", new Vector3(1.1f, 1.1f, trans.localScale.z));
                parms.Loops(2, LoopType.Yoyo);
                parms.Ease(EaseType.EaseInOutSine);
                HOTween.To(trans, 0.1f, parms);
            }

            trans = gameObject.transform.Find("Upgrades");
            if (trans != null)
            {
                trans.localScale = new Vector3(1, 1, 1);
                TweenParms parms = new TweenParms();
                parms.Prop("localScale", new Vector3(1.1f, 1.1f, trans.localScale.z));
                parms.Loops(2, LoopType.Yoyo);
                parms.Ease(EaseType.EaseInOutSine);
                HOTween.To(trans, 0.1f, parms);
            }

            trans = gameObject.transform.Find("HouseItems");
            if (trans != null)
            {
                trans.localScale = new Vector3(1, 1, 1);
                 TweenParms parms = new TweenParms();
                parms.Prop("localScale", new Vector3(1.1f, 1.1f, trans.localScale.z));
                parms.Loops(2, LoopType.Yoyo);
                parms.Ease(EaseType.EaseInOutSine);
                HOTween.To(trans, 0.1f, parms);
            }


            trans = gameObject.transform.Find("Egg");
            if (trans != null)
            {
                trans.localScale = new Vector3(1, 1, 1);
                TweenParms parms = new TweenParms();
                parms.Prop("localScale", new Vector3(1.1f, 1.1f, trans.localScale.z));
                parms.Loops(2, LoopType.Yoyo);
                parms.Ease(EaseType.EaseInOutSine);
                HOTween.To(trans, 0.1f, parms);
            }
        }
    }
}
