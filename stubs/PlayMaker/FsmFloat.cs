// Stand-in for PlayMaker's FsmFloat (HutongGames.PlayMaker): a float variable of an FSM, shared by the actions
// that hold the same instance (one action writes Value, another reads it).
namespace HutongGames.PlayMaker
{
    public class FsmFloat
    {
        public float Value { get; set; }

        public FsmFloat()
        {
        }

        public FsmFloat(float value)
        {
            Value = value;
        }
    }
}
