// Stand-in for PlayMaker's ActionCategory attribute (HutongGames.PlayMaker): the editor menu an action is listed under.
using System;

namespace HutongGames.PlayMaker
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActionCategoryAttribute : Attribute
    {
        public ActionCategoryAttribute(string category)
        {
        }
    }
}
