// Stand-in for PlayMaker's FsmEvent (HutongGames.PlayMaker): a named event that an action sends to its FSM.
// In the game the event fields of actions are set by the FSM assets; here the host creates them by name.
namespace HutongGames.PlayMaker
{
    public class FsmEvent
    {
        public static readonly FsmEvent Finished = new FsmEvent("FINISHED");

        public FsmEvent(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
