// Stand-in for 2D Toolkit's tk2dUIItem: a touchable UI item. There is no touch input headless: the host or a test
// clicks it with Click(), which raises OnClick and OnClickUIItem when the item is enabled and its object active,
// as a touch would.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    public event Action OnClick;

    public event Action<tk2dUIItem> OnClickUIItem;

    public void Click()
    {
        if (!enabled || !gameObject.activeInHierarchy)
        {
            return;
        }
        if (OnClick != null)
        {
            OnClick();
        }
        if (OnClickUIItem != null)
        {
            OnClickUIItem(this);
        }
    }
}
