/*
 * Fills one quest row from a QuestVO: a title built from a localized format string, the
 * description, progress text and bar, four resource reward amounts, and a row of reward icons
 * centred on rewardsAnchor that shows only rewards greater than zero.
 */
using UnityEngine;
using DG.Core;
using DG.VO;
using DG.Model;
using DG.Utils;

namespace DG.UI.Panels.Components

{
	public class QuestPanelItemBehaviour : DGBehaviour
	{
		public GameObject		IsNew;
		public tk2dTextMesh 	title;
		public tk2dTextMesh 	descriptionLabel;
		public tk2dTextMesh 	progressLabel;
		public tk2dUIProgressBar	progressBar;

		public tk2dTextMesh goldLabel;
		public tk2dTextMesh foodLabel;
		public tk2dTextMesh manaLabel;
		public tk2dTextMesh gemsLabel;

		public Transform		rewardsAnchor;
		public GameObject[] rewards;
		private QuestVO vo;

		public void Init(QuestVO vo)
		{
			this.vo = vo;

			this.IsNew.SetActive(vo.IsNew);

			string questTitle = string.Empty;
			// The localized name is used as a format pattern: one key fills {0}, two keys fill {0}
			// and {1}, and any other count, or no keys, uses the name as it is.
			if(vo.LocalizationKeys != null && vo.LocalizationKeys.Length == 1)
			{
				questTitle = string.Format (vo.LocalizedName(),Language.Get(vo.LocalizationKeys[0]));
			}
			else if(vo.LocalizationKeys != null && vo.LocalizationKeys.Length == 2)
			{
				questTitle = string.Format (vo.LocalizedName(),Language.Get(vo.LocalizationKeys[0]),Language.Get(vo.LocalizationKeys[1]));
			}
			else
			{
				questTitle = vo.LocalizedName();
			}

			this.title.text = questTitle;
			this.descriptionLabel.text = vo.LocalizedDescription();
			this.progressLabel.text = vo.Progression+" / "+vo.Value;
			// A completed quest shows a full bar whatever Progression says.
			this.progressBar.Value = vo.Completed ? 1:vo.Progression/vo.Value;

			// ResourcesReward is read by index: 0 gems, 1 gold, 2 food, 3 mana; rewards[i] is the
			// icon for the same index.
			this.goldLabel.text = Utils.Utils.FormatPrice(vo.ResourcesReward[1]);
			this.foodLabel.text = Utils.Utils.FormatPrice(vo.ResourcesReward[2]);
			this.manaLabel.text = Utils.Utils.FormatPrice(vo.ResourcesReward[3]);
			this.gemsLabel.text = Utils.Utils.FormatPrice(vo.ResourcesReward[0]);

			int amount = 0;
			float counter = 1;
			int padding = 70 ;

			for (int i = 0; i < this.rewards.Length; i++)
			{
				if(vo.ResourcesReward[i] > 0)
				{
					amount++;
					this.rewards[i].SetActive(true);
				} else
				{
					this.rewards[i].SetActive(false);
				}
			}


			// Centres the shown icons on the anchor: with 3 shown and padding 70, halfWidth =
			// 210/2 + 35 = 140, so icons go to 70-140 = -70, then 0 and 70; with 1 shown halfWidth
			// is 70 and the icon sits at 0.
			float halfWidth = amount * padding / 2 + padding / 2;
			for(int i = 0; i < this.rewards.Length; i++)
			{
				// Icons hidden by the first loop are skipped, so counter advances only for shown
				// icons.
				if(this.rewards[i].gameObject.activeInHierarchy == false)
				{
					continue;
				}

				this.rewards[i].gameObject.transform.parent  = this.rewardsAnchor;
				this.rewards[i].transform.localPosition = new Vector3((counter * padding ) - halfWidth ,0,0);
				counter ++;
			}
		}
	}

}
