// Stand-in for HOTween's TweenDelegate (Holoville.HOTween.Core): the completion callback shapes.
namespace Holoville.HOTween.Core
{
    public static class TweenDelegate
    {
        public delegate void TweenCallback();

        public delegate void TweenCallbackWParms(TweenEvent p_callbackData);
    }
}
