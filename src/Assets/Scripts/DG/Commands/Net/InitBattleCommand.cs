/*
 * Starts a battle on the server and copies the returned Battle into the shared BattleModel. The
 * constructors store the battle type and map id, then send them with the house ids and the
 * missing-resources value. On success the model gets ids, map, loot, likes, researches, unit
 * counts and a BattleResult summary drawn from both the response and the UserModel, and the user's
 * resources are set last. On error, GameManager.LoadManagement runs before the base error
 * handling.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenrorel.Commands;
using Zenrorel.Core;
using DG.Core;
using DG.Model;
using DG.DataStructures;
using Zenrorel.IO;

namespace DG.Commands.Net
{
    public class InitBattleCommand : GameSparksEventCommand
    {

        /// <summary>
        /// Both fields are kept because OnSuccess needs the battle type and map id after the
        /// request has been sent.
        /// </summary>
        BattleModel.BattleType battleType;
        string mapId;

        public InitBattleCommand(BattleModel.BattleType battleType, string mapId, int[] houseIds, int convertMissingResources) : base("InitBattleR")
        {

            SetData(battleType, mapId, houseIds, convertMissingResources);

        }

        public InitBattleCommand(BattleModel.BattleType battleType, string mapId, int[] houseIds, int convertMissingResources, CommandSuccessHandler successHandler, CommandErrorHandler errorHandler) : base("InitBattleR", successHandler, errorHandler)
        {
            SetData(battleType, mapId, houseIds, convertMissingResources);
        }

        private void SetData(BattleModel.BattleType battleType, string mapId, int[] houseIds, int convertMissingResources)
        {

            this.battleType = battleType;
            this.mapId = mapId;

            AddStringData("battleType", battleType.ToString());
			AddStringData("mapId", mapId);
            // houseIds must be non-null, because the List constructor throws on null.
            AddNumberListData("houseIds", new List<int>(houseIds));
            AddNumberData("convertMissingResources", convertMissingResources);
        }

		protected override void OnError (string error)
		{
			GameManager.Instance.LoadManagement();
			base.OnError (error);
		}
		
		protected override void OnSuccess (CommandResponse response)
		{	
			BattleModel battleModel = Singleton<DataManager>.Instance.Get<BattleModel>();
			Battle battle = StringSerializationAPI.Deserialize<Battle>(response.OriginalData);
			
			battleModel.AttackerUserId = battle.AttackerUserId;
			battleModel.AttackerHouseId = battle.AttackerHouseId;
			battleModel.TargetUserId = battle.TargetUserId;
			battleModel.BattleResult.BattleId = battle.BattleId;
			battleModel.Map = battle.Map;
			battleModel.LootableResources = battle.LootableResources;
			battleModel.TargetUserIsLiked = battle.TargetUserIsLiked;
            battleModel.TargetUserLikes = battle.TargetUserLikes;
            battleModel.AttackerUnitResearches = battle.UserUnitResearches;
            battleModel.TargetUserUnitResearches = battle.TargetUserUnitResearches;
			
			
			// For PVE the target name is the localized WF_PVE_SUBTITLE format with the map id
			// filled in, and the target house is 0; for any other type, both come from the
			// response.
			if (this.battleType == BattleModel.BattleType.PVE) {
            	battleModel.TargetUserName = string.Format(Language.Get("WF_PVE_SUBTITLE"), mapId);
				battleModel.TargetUserHouseId = 0;
			} else {
				battleModel.TargetUserName = battle.TargetUserName;
				battleModel.TargetUserHouseId = battle.TargetUserHouseId;
			}	

			int totalUnits = battle.Units.Length;
			
			// Each unit's Id is added to battleModel.Units with its Count.
			for (int i = 0; i < totalUnits; i++) {
				battleModel.Units.Add(battle.Units[i].Id, battle.Units[i].Count);
			}
			
			UserModel userModel = Singleton<DataManager>.Instance.Get<UserModel>();
			
			battleModel.BattleResult.AttackerName = userModel.DisplayName;
			battleModel.BattleResult.DefenderName = battle.TargetUserName;
			battleModel.BattleResult.AttackerTrophies = userModel.Trophies;
			battleModel.BattleResult.DefenderTrophies = battle.TargetUserTrophies;
			battleModel.BattleResult.BattleTime = battle.BattleTime;
			battleModel.BattleResult.LootableResources = battle.LootableResources;
			
			userModel.SetResources(battle.Resources);			
		}
	}
}
