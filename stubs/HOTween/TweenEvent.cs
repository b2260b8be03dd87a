// Stand-in for HOTween's TweenEvent (Holoville.HOTween): what a completion callback with parameters receives.
namespace Holoville.HOTween
{
    public class TweenEvent
    {
    }
}
