/*
 * Shows one battle entry in a list. init fills the title and loot labels, lays out the loot icons,
 * switches between locked and unlocked content and colors the banner by state. Clicking attack
 * checks whether the user has offensive units; if so, it prepares the battle model for a PVE
 * battle on this entry's map and raises OnClick, and otherwise it shows a negative message.
 */
using System;
using DG.Commands;
using DG.Core;
using DG.Gameplay;
using DG.Model;
using DG.Stats;
using DG.Utils;
using DG.VO;
using Holoville.HOTween;
using Zenrorel.Core;
using UnityEngine;
using Utils = DG.Utils.Utils;

namespace DG.UI.Panels.Components
{

    public class BattlePanelItemBehaviour : DGBehaviour
    {
        public tk2dTextMesh title;
        public GameObject contentLocked;
        public GameObject contentUnlocked;
        public tk2dUIItem attackButton;
        public Transform banner;
        public GameObject label;

        public tk2dTextMesh goldLabel, foodLabel, manaLabel, gemsLabel;
        public Transform rewardsAnchor;
        /// <summary>
        /// Paired by index with LootableResources; init reads indices 0 to 3, so both arrays need
        /// at least four entries.
        /// </summary>
        public GameObject[] rewards;
        public GameObject noRewardsLabel;

        private BattleModel battleModel;
        private BattleMenuVO battleVO;

        public event Action OnClick;

        private void Awake()
        {
            battleModel = DataManager.Instance.Get<BattleModel>();
        }

        public void init(BattleMenuVO vo)
        {
            battleVO = vo;
            title.text = vo.LocalizedName();
            goldLabel.text = vo.LootableResources[1].FormatPrice();
            foodLabel.text = vo.LootableResources[2].FormatPrice();
            manaLabel.text = vo.LootableResources[3].FormatPrice();
            gemsLabel.text = vo.LootableResources[0].FormatPrice();

            // Visible loot icons are packed left to right 105 units apart, so loot only in gold
            // and mana gives x = 0 and 105.
            int pos = 0;
            for (int i = 0; i < 4; i++)
            {
                if (vo.LootableResources[i] > 0)
                {
                    rewards[i].gameObject.transform.parent = rewardsAnchor;
                    rewards[i].gameObject.transform.localPosition = new Vector3(pos * 105, 0, 0);
                    pos++;
                }
                else
                {
                    rewards[i].SetActive(false);
                }
            }

            // pos counts the icons shown, so the no-rewards label appears only when none are
            // shown.
            noRewardsLabel.SetActive(pos == 0);

            contentLocked.gameObject.SetActive(vo.Locked);
            contentUnlocked.gameObject.SetActive(!vo.Locked);
            // Colors are given as 0-255 channel values divided by 255.
            var redColor = new Color(255 / 255f, 66 / 255f, 0, 1);
            var greenColor = new Color(107 / 255f, 255 / 255f, 55 / 255f, 1);
            var purpleColor = new Color(200 / 255f, 95 / 255f, 255 / 255f, 1);

            label.SetActive(false);
            // Unlocked and unfinished is red; completed is green with the label shown, and is
            // checked before locked; locked is purple.
            if (vo.Locked == false && vo.Completed == false)
            {
                SetBannerColor(redColor);
            }
            else if (vo.Completed == true)
            {
                label.SetActive(true);
                SetBannerColor(greenColor);
            }
            else if (vo.Locked == true)
            {
                SetBannerColor(purpleColor);
            }

            attackButton.OnClick += OnAttackButtonClicked;
        }

        /// <summary>
        /// Every direct child of banner must carry a tk2dClippedSprite.
        /// </summary>
        private void SetBannerColor(Color c)
        {
            foreach (Transform t in banner)
            {
                t.gameObject.GetComponent<tk2dClippedSprite>().color = c;
            }
        }

        private void OnAttackButtonClicked()
        {
            var uModel = DataManager.Instance.Get<UserModel>();
            bool hasOffensiveUnits = battleModel.HasOffensiveUnits(uModel.UserId);
            if (hasOffensiveUnits)
            {
                // The model is reset before the type and map are set, so no state from an earlier
                // battle carries over.
                battleModel.ResetModel();
                battleModel.Type = BattleModel.BattleType.PVE;
                battleModel.MapId = battleVO.MapId;
                OnClick();
            }
            else
            {
                DataManager.Instance.Get<GameModel>().DisplayMessage(Language.Get("WF_ALERT_NEGATIVE_13"), SystemMessageType.Negative);
            }
        }

        private void OnDestroy()
        {
            attackButton.OnClick -= OnAttackButtonClicked;
            // Clears listeners so the handler attached by the owner does not outlive this item.
            OnClick = null;
        }
    }
}
