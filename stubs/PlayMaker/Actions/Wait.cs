// Stand-in for PlayMaker's stock Wait action (HutongGames.PlayMaker.Actions), which the unit FSM assets put after
// AttackBehaviourWaitTimeSpreaderAction to wait its spreadTime: after `time` seconds of game time it sends
// finishEvent (if set) and finishes.
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class Wait : FsmStateAction
    {
        public FsmFloat time;
        public FsmEvent finishEvent;

        private float elapsed;

        public override void OnEnter()
        {
            elapsed = 0f;
            if (time.Value <= 0f)
            {
                Done();
            }
        }

        public override void OnUpdate()
        {
            // This counts game time only; PlayMaker's Wait can also count real time.
            elapsed += Time.deltaTime;
            if (elapsed >= time.Value)
            {
                Done();
            }
        }

        private void Done()
        {
            Fsm.Event(finishEvent);
            Finish();
        }
    }
}
