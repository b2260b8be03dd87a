// Stand-in for PlayMaker's stock LoadLevel action (HutongGames.PlayMaker.Actions), which the battle scene's FSM asset put
// after BattleFinishGameState and VisitGameState ("OnBattleModeEnd", "OnVisitModeEnd") to go back home: it loads levelName.
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class LoadLevel : FsmStateAction
    {
        public string levelName;

        public override void OnEnter()
        {
            Application.LoadLevel(levelName);
            Finish();
        }
    }
}
