// Stand-in for 2D Toolkit's tk2dUIToggleButton: an on/off button; a change of IsOn (by the game, the host or a test)
// raises OnToggle.
using System;
using UnityEngine;

public class tk2dUIToggleButton : MonoBehaviour
{
    private bool isOn;

    public event Action<tk2dUIToggleButton> OnToggle;

    public bool IsOn
    {
        get { return isOn; }
        set
        {
            if (isOn == value)
            {
                return;
            }
            isOn = value;
            if (OnToggle != null)
            {
                OnToggle(this);
            }
        }
    }
}
