// Part of the HOTween stand-in: the hidden component whose Update advances every tween once a frame.
using UnityEngine;

namespace Holoville.HOTween
{
    internal class HOTweenDriver : MonoBehaviour
    {
        private void Update()
        {
            HOTween.Update(Time.deltaTime);
        }
    }
}
