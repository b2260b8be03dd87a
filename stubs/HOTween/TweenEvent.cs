// Stand-in for HOTween's TweenEvent (Holoville.HOTween): what a completion callback with parameters receives.
namespace Holoville.HOTween
{
    public class TweenEvent
    {
        public TweenEvent(object target, object[] parms)
        {
            this.target = target;
            this.parms = parms;
        }

        public object target { get; private set; }

        public object[] parms { get; private set; }
    }
}
