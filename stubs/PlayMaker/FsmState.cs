// Stand-in for PlayMaker's FsmState (HutongGames.PlayMaker): a named state, its actions in order and the
// transitions (event name -> target state) leaving it. Built by the host, as the FSM assets did.
using System.Collections.Generic;

namespace HutongGames.PlayMaker
{
    public class FsmState
    {
        public FsmState(string name, FsmStateAction[] actions)
        {
            Name = name;
            Actions = actions;
            Transitions = new Dictionary<string, string>();
        }

        public string Name { get; private set; }

        public FsmStateAction[] Actions { get; private set; }

        public Dictionary<string, string> Transitions { get; private set; }
    }
}
