using System;

using DG.Core;
using DG.Model;

using UnityEngine;

namespace DG.UI.Panels
{
	/// <summary>
	/// The end of the world (the current cycle): the time left before it ends, and the rewards of its best player and house.
	/// </summary>
	public class WorldEndPanelBehaviour : DGBehaviour
	{
		public tk2dTextMesh remainingTimeLabel;
		public tk2dTextMesh playerRewardLabel;
		public tk2dTextMesh houseRewardLabel;

		private ServerModel serverModel;

		void Start()
		{
			serverModel = DataManager.Instance.Get<ServerModel>();
			if (serverModel.Cycle != null)
			{
				playerRewardLabel.text = serverModel.Cycle.PlayerRewards[0].ToString();
				houseRewardLabel.text = serverModel.Cycle.HouseRewards[0].ToString();
				InvokeRepeating("UpdateTimer", 0.0f, 1.0f);
			}
		}

		private void UpdateTimer()
		{
			int remainingTime = Math.Max(0, serverModel.Cycle.EndTime - serverModel.UTCTime);
			remainingTimeLabel.text = Utils.Utils.FormatTimeSpan(TimeSpan.FromSeconds(remainingTime));
			remainingTimeLabel.maxChars = remainingTimeLabel.text.Length;
			if (remainingTime == 0)
			{
				CancelInvoke("UpdateTimer");
			}
		}
	}
}
