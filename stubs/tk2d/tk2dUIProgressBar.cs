// Stand-in for 2D Toolkit's tk2dUIProgressBar: keeps its value, from 0 to 1, and the sliced sprite drawn as its bar.
using UnityEngine;

public class tk2dUIProgressBar : MonoBehaviour
{
    public tk2dSlicedSprite slicedSpriteBar;

    private float percent;

    public float Value
    {
        get { return percent; }
        set { percent = Mathf.Clamp01(value); }
    }
}
