/*
 * Shows the reward popup for a completed quest and claims it. Init closes other popups, builds the
 * title from the quest's localization keys, fills the four reward labels, hides zero rewards and
 * centers the rest, then starts a spinner and wires the button. OnClaimQuest marks the quest
 * claimed, runs ClaimQuestCommand, opens a popup for the next completed but unclaimed quest if
 * there is one, and destroys this popup.
 */
using DG.Commands;
using DG.Commands.Net;
using DG.Core;
using DG.Gameplay;
using DG.Model;
using DG.Stats;
using DG.UI.Panels;
using DG.Utils;
using DG.VO;
using Holoville.HOTween;
using Zenrorel.Core;
using UnityEngine;
using Utils = DG.Utils.Utils;

namespace DG.UI.Panels
{
    public class ClaimQuestPanelBehaviour : DGBehaviour
    {
        public Transform spiner;
        public tk2dTextMesh title, goldLabel, foodLabel, manaLabel, gemsLabel;
        public tk2dUIItem button;

        public Transform rewardsAnchor;
        /// <summary>
        /// Paired by index with ResourcesReward, so rewards.Length must not exceed that array's
        /// length.
        /// </summary>
        public GameObject[] rewards;

        private QuestVO questVO;

        private void OnDestroy()
        {
            button.OnClick -= OnClaimQuest;
        }

        public void Init(QuestVO vo)
        {
            //close any other popup
            Singleton<PopupManager>.Instance.backgroundOverlay.SetActive(true);
            SoundManager.i.PlaySound(SoundManager.i.sfx_increase_gem);

            if (Singleton<PopupManager>.Instance != null) Singleton<PopupManager>.Instance.CloseButtonClicked();

            questVO = vo;
            string title = string.Empty;
            // With one or two localization keys, the localized quest name acts as a format string
            // and each key's translation fills a placeholder; otherwise the name is used as it is.
            if (vo.LocalizationKeys != null && vo.LocalizationKeys.Length == 1)
            {
                title = string.Format(vo.LocalizedName(), Language.Get(vo.LocalizationKeys[0]));
            }
            else if (vo.LocalizationKeys != null && vo.LocalizationKeys.Length == 2)
            {
                title = string.Format(vo.LocalizedName(), Language.Get(vo.LocalizationKeys[0]), Language.Get(vo.LocalizationKeys[1]));
            }
            else
            {
                title = vo.LocalizedName();
            }
            
            this.title.text = title;
            goldLabel.text = vo.ResourcesReward[1].FormatPrice();
            foodLabel.text = vo.ResourcesReward[2].FormatPrice();
            manaLabel.text = vo.ResourcesReward[3].FormatPrice();
            gemsLabel.text = vo.ResourcesReward[0].FormatPrice();

            var numRewards = 0;
            float pos = 1;
            int itemIconSpace = 120;

            //Get how many rewards to show 
            for (int i = 0; i < rewards.Length; i++)
            {
                //only show bonus rewards
                if (vo.ResourcesReward[i] > 0)
                {
                    numRewards++;
                }
                else
                {
                    rewards[i].SetActive(false);
                }
            }

            // Centers the visible icons 120 units apart: with 3 rewards, halfWidth = 360 / 2 + 60
            // = 240, so positions 1 to 3 give x = -120, 0 and 120.
            var halfWidth = (numRewards * itemIconSpace) / 2 + (itemIconSpace / 2);
            for (int i = 0; i < rewards.Length; i++)
            {
                // activeInHierarchy skips the rewards hidden above; each remaining icon is moved
                // under rewardsAnchor before it is placed.
                if (rewards[i].gameObject.activeInHierarchy)
                {
                    rewards[i].gameObject.transform.parent = rewardsAnchor;
                    rewards[i].transform.localPosition = new Vector3((pos * itemIconSpace) - halfWidth, 0, 0);
                    pos++;
                }
            }

            button.OnClick += OnClaimQuest;

            //Button spinner
            var rot = new Vector3(0, 0, -15);
            // Turns the spinner by -15 degrees around z each second, adding to the rotation on
            // every loop, until OnClaimQuest kills the tween.
            HOTween.To(spiner, 1f, new TweenParms().Prop("localRotation", rot).Ease(EaseType.Linear).Loops(-1, LoopType.Incremental));

            Utils.Utils.ChangeLayersRecursively(transform, "PopupLayer");
        }

        private void OnClaimQuest()
        {
            if (Singleton<PopupManager>.Instance != null && Singleton<PopupManager>.Instance.backgroundOverlay) Singleton<PopupManager>.Instance.backgroundOverlay.SetActive(false);

            AnalyticsManager.i.LogQuestCompleted(questVO.id);

            HOTween.Kill(spiner);
            SoundManager.i.PlaySound(SoundManager.i.sfx_collect_gem);

            // The quest is marked claimed before the scan below, so the scan cannot pick it again
            // as the next popup.
            questVO.Claimed = true;

            var cmd = new ClaimQuestCommand(questVO.id);
            cmd.Execute();

            var quests = DataManager.Instance.Get<UserModel>().Quests;
            //check if other popups needed
            foreach (var quest in quests)
            {
                if (quest.Completed && !quest.Claimed)
                {
                    PopupHelper.DisplayCompletedQuestPopup(quest);
                    break;
                }

            }

            Destroy(gameObject);
        }
    }
}
