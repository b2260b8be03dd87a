/*
 * Shows a unit's health and damage at a level beside the next level's figures, with the mana cost
 * and duration of that research. Clicking the button raises UpgradetroopClicked with the unit that
 * setData stored, so setData should run first.
 */
using System;

using DG.Core;
using DG.Model;
using DG.VO;

using UnityEngine;

namespace DG.UI.Panels
{
	/// <summary>
	/// The research of a unit's next level: figures now and after, its mana cost and duration; the button asks for it.
	/// </summary>
	public class UnitUpgradePanelBehaviour : DGBehaviour
	{
		public delegate void AddTroopHandler(object sender, AddTroopEventArgs args);

		public event AddTroopHandler UpgradetroopClicked;

		public tk2dSprite unitIcon;
		public tk2dTextMesh healthLabel;
		public tk2dTextMesh damageLabel;
		public tk2dTextMesh priceLabel;
		public tk2dTextMesh timeLabel;
		public tk2dUIItem upgradeButton;

		private UnitVO unit;

		/// <summary>
		/// The handler is added once here and removed in OnDestroy.
		/// </summary>
		void Awake()
		{
			upgradeButton.OnClick += OnUpgradeClick;
		}

		public void setData(UnitVO unit, int level)
		{
			this.unit = unit;
			UnitLevel current = unit.Levels[level];
			// Clamped to the last level: at the top level, next is the current level, so with
			// three levels, level 2 shows the same figures on both sides.
			UnitLevel next = unit.Levels[Math.Min(level + 1, unit.Levels.Length - 1)];

			unitIcon.SetSprite(unit.IconName);
			SetLabel(healthLabel, current.Health + " > " + next.Health);
			SetLabel(damageLabel, current.Damage + " > " + next.Damage);
			// A level with no UpgradeCost shows a price of 0. Otherwise the Mana entry of the cost
			// array is read.
			SetLabel(priceLabel, Utils.Utils.FormatPrice(current.UpgradeCost != null ? current.UpgradeCost[(int)Resource.Mana] : 0));
			SetLabel(timeLabel, Utils.Utils.FormatTimeSpan(TimeSpan.FromSeconds(current.UpgradeTime)));
		}

		private void SetLabel(tk2dTextMesh label, string text)
		{
			label.text = text;
			label.maxChars = text.Length;
		}

		private void OnUpgradeClick()
		{
			if (UpgradetroopClicked != null)
			{
				UpgradetroopClicked(this, new AddTroopEventArgs(unit));
			}
		}

		void OnDestroy()
		{
			upgradeButton.OnClick -= OnUpgradeClick;
		}
	}
}
