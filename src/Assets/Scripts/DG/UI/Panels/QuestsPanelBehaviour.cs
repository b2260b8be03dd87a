/*
 * Shows the user's incomplete quests as a horizontal row of cards and tells the server the quests
 * were viewed. While the panel exists, GameManager's reload-on-resume flag is off, and OnDestroy
 * turns it back on. Each quest shown is marked as no longer new.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.UI.Panels.Components;
using DG.Core;
using DG.VO;
using DG.Utils;
using DG.Commands.Net;
using Zenrorel.Core;
using Zenrorel.Commands;
using DG.Model;
using Zenrorel.Net;

namespace DG.UI.Panels
{
    public class QuestsPanelBehaviour : DGBehaviour
    {
        public QuestPanelItemBehaviour item;
        public Transform content;

        public tk2dUIItem googlePlayButton;

        void OnDestroy()
        {
            GameManager.Instance.shouldGameReloadOnResume = true;
        }

        public void Init(List<QuestVO> list)
        {
            GameManager.Instance.shouldGameReloadOnResume = false;
            this.googlePlayButton.gameObject.SetActive(true);
            this.googlePlayButton.OnClick += OnGooglePlayClick;

            QuestsViewedCommand command = new QuestsViewedCommand();
            command.Execute();

            int activeItems = 0;

            // Completed quests are dropped before layout, so the offsets depend only on the cards
            // shown.
            List<QuestVO> cleanList = new List<QuestVO>();
            foreach (QuestVO vo in list)
            {
                if (!vo.Completed) {
                    cleanList.Add(vo);
                }
            }

            activeItems = 0;
            foreach (QuestVO vo in cleanList)
            {
                int offsetX = 0;
                // Cards are 265 apart and start at 0, -137 or -265 for one, two, or three or more
                // cards, so three cards sit at -265, 0 and 265.
                if (cleanList.Count == 2)
                {
                    offsetX = -137;
                }
                else if (cleanList.Count >= 3) {
                    offsetX = -265;
                }
                GameObject questItem = GameObject.Instantiate(this.item.gameObject);
                questItem.transform.parent = content.transform;
                questItem.transform.localPosition = new Vector3(offsetX + activeItems * 265, 150, -25);

                questItem.GetComponent<QuestPanelItemBehaviour>().Init(vo);
                activeItems++;

                vo.IsNew = false;
            }
            // The scroll length is set only beyond three cards, as (count - 1) * 265: five cards
            // give 1060.
            if (activeItems > 3)
            {
                GetComponent<tk2dUIScrollableArea>().ContentLength = (activeItems-1)*265;
            }
            this.transform.ChangeLayersRecursively("PopupLayer");
        }


        void OnGooglePlayClick()
        {
            SA_Singleton<GooglePlayManager>.instance.showAchievementsUI();
        }
    }
}
