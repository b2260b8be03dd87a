/*
 * Claims a quest: on success the matching local quest is marked completed, its reward is added to
 * the user's resources and the quest count rises by one, and the new quests from the reply are
 * added after the loop.
 */
using DG.Commands.Base;
using DG.Commands.Net;
using DG.Commands.Processors;
using DG.Core;
using DG.Model;
using DG.Stats;
using DG.VO;
using Zenrorel.Commands;
using Zenrorel.Core;
using Zenrorel.IO;


namespace DG.Commands.Net
{
	public class ClaimQuestCommand : GameSparksEventCommand
	{
		private int questId;
	
		public ClaimQuestCommand(int id) : base("ClaimQuestR")
		{
			questId = id;
			AddNumberData("questId", id);
		}
		
		protected override void OnSuccess(CommandResponse response)
		{
			ClaimQuestResponse result = StringSerializationAPI.Deserialize<ClaimQuestResponse>(response.OriginalData);

			foreach(QuestVO quest in DataManager.Instance.Get<UserModel>().Quests) {				
				if(quest.id == questId) {
					quest.Completed = true;
					// Index 0 of the reward is logged as gems only when positive, e.g. a reward
					// starting with 50 logs "50" under "Quest"; the array needs at least one
					// element.
					if(quest.ResourcesReward[0] > 0) {
						AnalyticsManager.i.LogGemsReceived(quest.ResourcesReward[0].ToString(), "Quest");
					}
					DataManager.Instance.Get<UserModel>().IncreaseResources(quest.ResourcesReward);
					DataManager.Instance.Get<UserModel>().QuestsCount++;
				}
			}
			
			DataManager.Instance.Get<UserModel>().AddNewQuests(result.NewQuests);
		}
	}


	/// <summary>
	/// Reply holding the quests added after a claim.
	/// </summary>
	public class ClaimQuestResponse
	{
		public QuestVO[] NewQuests;	
	}
}
