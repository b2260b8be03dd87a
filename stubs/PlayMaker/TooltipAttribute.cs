// Stand-in for PlayMaker's Tooltip attribute (HutongGames.PlayMaker): an action's editor help text.
// The actions live in HutongGames.PlayMaker.Actions, so [Tooltip] binds here before UnityEngine's.
using System;

namespace HutongGames.PlayMaker
{
    [AttributeUsage(AttributeTargets.All)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string text)
        {
        }
    }
}
