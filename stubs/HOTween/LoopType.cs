// Stand-in for HOTween's LoopType (Holoville.HOTween): Restart replays from the start, Yoyo goes back and forth,
// Incremental adds the change again on each loop.
namespace Holoville.HOTween
{
    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }
}
