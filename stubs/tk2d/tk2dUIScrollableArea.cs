// Stand-in for 2D Toolkit's tk2dUIScrollableArea: a scrolling list whose content sits under contentContainer.
// It keeps ContentLength; headless there are no rendered bounds, so measuring the content gives 0.
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
    public GameObject contentContainer;

    private float contentLength;

    public float ContentLength
    {
        get { return contentLength; }
        set { contentLength = value; }
    }

    public float MeasureContentLength()
    {
        return 0f;
    }
}
