/*
 * Fills a last-cycle summary in Awake with the top three players and top three houses from
 * ServerModel.LastCycle, each with its reward. A missing row gives an empty name and a "?" reward;
 * house names are looked up through GameModel by HouseId and shown in short localized form.
 */
using UnityEngine;
using DG.Core;
using DG.Model;
using DG.VO;
namespace DG.UI.Panels
{
    public class LastCyclePanelBehaviour : DGBehaviour
    {
        public tk2dTextMesh playerName1;
        public tk2dTextMesh playerName2;
        public tk2dTextMesh playerName3;

        public tk2dTextMesh playerReward1;
        public tk2dTextMesh playerReward2;
        public tk2dTextMesh playerReward3;

        public tk2dTextMesh houseName1;
        public tk2dTextMesh houseName2;
        public tk2dTextMesh houseName3;

        public tk2dTextMesh houseReward1;
        public tk2dTextMesh houseReward2;
        public tk2dTextMesh houseReward3;

        private ServerModel serverModel;

        void Awake()
        {
            this.serverModel = DataManager.Instance.Get<ServerModel>();
            // Names are cleared first so they stay blank when there is no last cycle; reward texts
            // are not touched in that case.
            this.playerName1.text = string.Empty;
            this.playerName2.text = string.Empty;
            this.playerName3.text = string.Empty;

            this.houseName1.text = string.Empty;
            this.houseName2.text = string.Empty;
            this.houseName3.text = string.Empty;

            if (this.serverModel.LastCycle != null)
            {
                // Each leaderboard and reward array is length-checked on its own, so a cycle with
                // two ranked players but three rewards still shows the third reward beside an
                // empty name.
                this.playerName1.text = serverModel.LastCycle.PlayersLeaderboard.Length > 0 ? serverModel.LastCycle.PlayersLeaderboard[0].Name : string.Empty;
                this.playerReward1.text = serverModel.LastCycle.PlayerRewards.Length > 0 ? serverModel.LastCycle.PlayerRewards[0].ToString() : "?";

                this.playerName2.text = serverModel.LastCycle.PlayersLeaderboard.Length > 1 ? serverModel.LastCycle.PlayersLeaderboard[1].Name :  string.Empty;
                this.playerReward2.text = serverModel.LastCycle.PlayerRewards.Length > 1 ? serverModel.LastCycle.PlayerRewards[1].ToString() : "?";

                this.playerName3.text = serverModel.LastCycle.PlayersLeaderboard.Length > 2 ? serverModel.LastCycle.PlayersLeaderboard[2].Name : string.Empty;
                this.playerReward3.text = serverModel.LastCycle.PlayerRewards.Length > 2 ? serverModel.LastCycle.PlayerRewards[2].ToString() : "?";


                var gameModel = DataManager.Instance.Get<GameModel>();

                // House leaderboard entries carry only an id; the HouseVO is fetched from
                // GameModel to get its short name.
                this.houseName1.text = serverModel.LastCycle.HousesLeaderboard.Length > 0 ? gameModel.Get<VO.HouseVO>(serverModel.LastCycle.HousesLeaderboard[0].HouseId).LocalizedShortName() : string.Empty;
                this.houseReward1.text = serverModel.LastCycle.HouseRewards.Length > 0 ? serverModel.LastCycle.HouseRewards[0].ToString() : "?";

                this.houseName2.text = serverModel.LastCycle.HousesLeaderboard.Length > 1 ? gameModel.Get<VO.HouseVO>(serverModel.LastCycle.HousesLeaderboard[1].HouseId).LocalizedShortName() : string.Empty;
                this.houseReward2.text = serverModel.LastCycle.HouseRewards.Length > 1 ? serverModel.LastCycle.HouseRewards[1].ToString() : "?";

                this.houseName3.text = serverModel.LastCycle.HousesLeaderboard.Length > 2 ? gameModel.Get<VO.HouseVO>(serverModel.LastCycle.HousesLeaderboard[2].HouseId).LocalizedShortName() : string.Empty;
                this.houseReward3.text = serverModel.LastCycle.HouseRewards.Length > 2 ? serverModel.LastCycle.HouseRewards[2].ToString() : "?";
            }
        }
    }
}
