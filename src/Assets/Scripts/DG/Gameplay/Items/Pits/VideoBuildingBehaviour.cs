/*
 * Runs a map building whose menu button plays a rewarded video ad. Init places it on a map node
 * and takes the scene's BuildingMenu and that menu's video button. Enable shows the localized name
 * and info text and hooks the button. A click shows the ad if one is available and otherwise posts
 * a negative message. When the ad completes, a claim-reward command is sent and music is restored.
 * Init must run before Enable, Disable or destruction, because all three use the cached menu
 * button.
 */
using Zenrorel.Core;
using DG.Core;
using DG.Gameplay;
using DG.Commands.Net;
using DG.Model;
using DG.UI;
using DG.VO;
using PridaTor.AI.PathFinding;

namespace DG.Gameplay.Items.Pits {
    public class VideoBuildingBehaviour : ItemBehaviour {
        public int size;
        public UnityEngine.Transform LabelPosition;
        public tk2dTextMesh timeLabel;

        private tk2dUIItem showVideoButton;
        private BuildingMenu menu;

        public override int SortingOrder {
            get {
                return 0;
            }
        }

        public void Init(INode node) {
            this.MapPositionComponent.NodeCoords = node.Coords;

            // Looks the menu up by object name, so a scene without an active "BuildingMenu" object
            // makes GetComponent throw a NullReferenceException here.
            menu = UnityEngine.GameObject.Find ("BuildingMenu").GetComponent<BuildingMenu>();
            showVideoButton = menu.showVideoButton;
        }

        public void Enable() {
            SoundManager.i.PlaySound (SoundManager.i.sfx_button_general);

            timeLabel.gameObject.SetActive(true);
            timeLabel.text = Language.Get ("WF_BUILDING_NAME_14");
            // Sizes the text mesh to the localized string's length so the whole name is shown,
            // whatever its length in the current language.
            timeLabel.maxChars = timeLabel.text.Length;
            menu.infoLabel.text = Language.Get ("WF_BUILDING_NAME_14") + " " + Language.Get ("WF_GENERAL_UI_21");

            showVideoButton.gameObject.SetActive (true);
            showVideoButton.OnClick += OnShowVideo;
        }

        private void OnShowVideo() {
            if (Singleton<AdsManager>.Instance.VideoAdsIsAvailable ()) {
                SoundManager.i.StopMusic ();
                // Cleared while the ad plays and set back to true in OnVideoCompleted.
                GameManager.Instance.shouldGameReloadOnResume = false;
                // Removing the handler before adding it keeps it registered once, so repeated
                // clicks cannot claim the reward several times for one ad.
                Singleton<AdsManager>.Instance.RewardedAdsComplete -= OnVideoCompleted;
                Singleton<AdsManager>.Instance.RewardedAdsComplete += OnVideoCompleted;
                Singleton<AdsManager>.Instance.ShowVideoAds ();
            } else {
                Singleton<DataManager>.Instance.Get<GameModel> ().DisplayMessage (Language.Get ("WF_ALERT_NEGATIVE_57"), SystemMessageType.Negative);
            }
        }

        private void OnVideoCompleted() {
            // Unhooks itself first so that a later completion event does not claim a second
            // reward.
            Singleton<AdsManager>.Instance.RewardedAdsComplete -= OnVideoCompleted;
            new ClaimVideoRewardCommand ().Execute ();
            GameManager.Instance.shouldGameReloadOnResume = true;
            SoundManager.i.PlayMusic (SoundManager.i.music_manage);
            SoundManager.i.PlaySound (SoundManager.i.ambient_loop, true);
        }

        public void Disable() {
            showVideoButton.OnClick -= OnShowVideo;
            showVideoButton.gameObject.SetActive (false);

            timeLabel.gameObject.SetActive(false);
        }

        void OnDestroy() {
            UnRegisterEvents();
        }

        private void UnRegisterEvents()
        {
            // Removing a delegate that was never added is a no-op in C#, so this is harmless even
            // after Disable or before any click.
            showVideoButton.OnClick -= OnShowVideo;
            Singleton<AdsManager>.Instance.RewardedAdsComplete -= OnVideoCompleted;
        }

        public void Destroy() {
        }

    }

}
