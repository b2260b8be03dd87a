// Stand-in for PlayMaker's stock BroadcastEvent action (HutongGames.PlayMaker.Actions), which the battle scene's FSM asset put
// in the retreat state ("OnBattleRetreat") to pass the retreat on to the troops' FSMs: it sends broadcastEvent to every
// PlayMakerFSM of the scene, then finishes.
using System.Linq;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class BroadcastEvent : FsmStateAction
    {
        public string broadcastEvent;

        public override void OnEnter()
        {
            foreach (PlayMakerFSM fsm in Engine.FindObjectsOfType(typeof(PlayMakerFSM)).ToArray())
            {
                fsm.SendEvent(broadcastEvent);
            }
            Finish();
        }
    }
}
