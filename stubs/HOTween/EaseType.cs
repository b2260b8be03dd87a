// Stand-in for HOTween's EaseType (Holoville.HOTween): the easing curves the game names, plus the default one.
namespace Holoville.HOTween
{
    /// <summary>
    /// HOTween has many more curves; only these six exist here.
    /// </summary>
    public enum EaseType
    {
        Linear,
        EaseInSine,
        EaseOutSine,
        EaseInOutSine,
        EaseOutQuad,
        EaseInCirc
    }
}
