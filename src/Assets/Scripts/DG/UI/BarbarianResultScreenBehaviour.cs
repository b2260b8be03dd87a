/*
 * Shows the outcome of a barbarian battle. Init logs the end event, then either shows the defeat
 * view or fills the four resource labels and lays out one icon per positive reward, centred on
 * rewardsAnchor. The home button notifies OnClick listeners and closes the popup, and OnDestroy
 * drops both subscriptions.
 */
using DG.Model;
using DG.Utils;

using System;
using System.Security.Cryptography;

using UnityEngine;

namespace DG.UI
{
    public class BarbarianResultScreenBehaviour : MonoBehaviour
    {
        public event Action OnClick;

        public tk2dUIItem HomeButton;

        public tk2dTextMesh goldLabel;
        public tk2dTextMesh foodLabel;
        public tk2dTextMesh manaLabel;
        public tk2dTextMesh gemsLabel;

        public Transform rewardsAnchor;
        public GameObject[] rewards;
        public GameObject defeat;
        public tk2dTextMesh rewardsLabel;
        public tk2dTextMesh buttonLabel;

        void Start()
        {
            HomeButton.OnClick += OnHomeClicked;           
        }

        /// <summary>
        /// resourcesReward needs at least four entries, read as 0 gems, 1 gold, 2 food and 3 mana.
        /// It also needs at least rewards.Length entries, because rewards[i] is paired with
        /// resourcesReward[i]. The log line reads indices 0 to 3 on both branches.
        /// </summary>
        public void Init(bool isVictory, int[] resourcesReward)
        {
            Debug.Log(this + " " + resourcesReward[0] + " " + 
            resourcesReward[1] + " " + 
            resourcesReward[2] + " " + 
            resourcesReward[3]);
            int i = 0;
            DG.Stats.AnalyticsManager.i.LogBarbarianEnd(isVictory, resourcesReward);
            if (isVictory == false)
	        {  
				defeat.SetActive(true);
                rewardsLabel.gameObject.SetActive(false);
                i = 0;
                for (; i < rewards.Length; i++)
                {
                    rewards[i].SetActive(false);
                }
                buttonLabel.text = Language.Get("WF_GENERAL_BUTTON_80");
            }
            else
            {
	            buttonLabel.text = Language.Get("WF_GENERAL_BUTTON_40");
                int rewardCount = 0;
                float count = 1;
                int width = 120;
	            goldLabel.text = DG.Utils.Utils.FormatPrice(resourcesReward[1]);
	            foodLabel.text = DG.Utils.Utils.FormatPrice(resourcesReward[2]);
	            manaLabel.text = DG.Utils.Utils.FormatPrice(resourcesReward[3]);
	            gemsLabel.text = DG.Utils.Utils.FormatPrice(resourcesReward[0]);

                i = 0;
                for (; i < rewards.Length; i++)
                {
                    // A zero or negative amount hides its slot, so only the resources actually
                    // earned take a place in the row.
                    if (resourcesReward[i] > 0)
                    {
                        rewardCount++;
                        rewards[i].SetActive(true);
                    }
                    else
                    {
                        rewards[i].SetActive(false);
                    }
                }

                // Integer math centres the row. With 3 rewards, 3*120/2 + 60 = 240, so the slots
                // land at 120-240 = -120, then 0, then 120.
                float pivot = rewardCount * width / 2 + width / 2;

                i = 0;
                for (; i < rewards.Length; i++)
                {
                    // activeInHierarchy is also false when a parent is inactive, so a slot
                    // switched on above gets no position if its parent is hidden.
                    if (rewards[i].gameObject.activeInHierarchy)
                    {
                        rewards[i].gameObject.transform.parent = rewardsAnchor;
                        rewards[i].transform.localPosition = new Vector3(count * width - pivot, 0, 0);
                        count++;
                    }
                }
            }
        }

        private void OnHomeClicked()
        {
            ProcessClick();
            PopupManager.Instance.Close();
        }

        private void ProcessClick()
        {
            if (OnClick != null)
            {
                OnClick();
            }
        }

        void OnDestroy()
        {
            HomeButton.OnClick -= OnHomeClicked;
            OnClick = null;
        }
    }
}
