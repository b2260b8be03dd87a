/*
 * Sends AfterBattleR for a battle id. On success it resets the BattleModel and, for PVE battles,
 * stores the next map id parsed from the reply's JSON.
 */
using Zenrorel.Commands;
using DG.Core;
using DG.Model;
using Zenrorel.Core;
using Zenrorel.IO;

namespace DG.Commands.Net
{
	public class AfterBattleCommand : GameSparksEventCommand
	{
		public AfterBattleCommand(string battleId) : base("AfterBattleR")
		{
			this.AddStringData("battleId", battleId);
		}
		
		protected override void OnSuccess(CommandResponse response)
		{
            BattleModel battleModel = DataManager.Instance.Get<BattleModel>();
            battleModel.ResetModel();

            AfterBattleResult afterBattleResult = StringSerializationAPI.Deserialize<AfterBattleResult>(response.OriginalData);

            if(battleModel.Type == BattleModel.BattleType.PVE)
            {
                battleModel.MapId = afterBattleResult.NextPVE;
            }
		}
	}

    public class AfterBattleResult
    {
        public AfterBattleResult()
        {
            // NextPVE starts as an empty string rather than null.
            this.NextPVE = string.Empty;
        }
        public string NextPVE { get; set; }

    }
}
