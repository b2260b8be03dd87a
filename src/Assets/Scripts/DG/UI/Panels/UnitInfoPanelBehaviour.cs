/*
 * Shows a unit's sheet at one level. Health, damage, speed and training time come from that
 * level's entry, while the icon, description and housing space come from the unit itself.
 */
using System;

using DG.Core;
using DG.Model;
using DG.VO;

using UnityEngine;

namespace DG.UI.Panels
{
	/// <summary>
	/// The sheet of a unit at a level: its picture, description and combat figures.
	/// </summary>
	public class UnitInfoPanelBehaviour : DGBehaviour
	{
		public tk2dSprite unitIcon;
		public tk2dTextMesh descriptionLabel;
		public tk2dTextMesh healthLabel;
		public tk2dTextMesh damageLabel;
		public tk2dTextMesh speedLabel;
		public tk2dTextMesh housingSpaceLabel;
		public tk2dTextMesh trainingTimeLabel;

		public void setData(UnitVO unit, int level)
		{
			// The level is used directly as an index, so it must lie within Levels.
			UnitLevel unitLevel = unit.Levels[level];

			unitIcon.SetSprite(unit.IconName);
			SetLabel(descriptionLabel, unit.LocalizedDescription());
			SetLabel(healthLabel, unitLevel.Health.ToString());
			SetLabel(damageLabel, unitLevel.Damage.ToString());
			SetLabel(speedLabel, unitLevel.Speed.ToString());
			SetLabel(housingSpaceLabel, unit.HousingSpace.ToString());
			// Training time is held in seconds.
			SetLabel(trainingTimeLabel, Utils.Utils.FormatTimeSpan(TimeSpan.FromSeconds(unitLevel.TrainingTime)));
		}

		private void SetLabel(tk2dTextMesh label, string text)
		{
			label.text = text;
			// Setting maxChars to the text's length lets the whole text show.
			label.maxChars = text.Length;
		}
	}
}
