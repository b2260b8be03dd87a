// Stand-in for 2D Toolkit's tk2dCameraAnchor: keeps its object at a point of a camera's screen, shifted by
// AnchorOffsetPixels. Headless there is no screen layout: it keeps the camera and the offset.
using UnityEngine;

public class tk2dCameraAnchor : MonoBehaviour
{
    private Camera anchorCamera;
    private Vector2 anchorOffsetPixels;

    public Camera AnchorCamera
    {
        get { return anchorCamera; }
        set { anchorCamera = value; }
    }

    public Vector2 AnchorOffsetPixels
    {
        get { return anchorOffsetPixels; }
        set { anchorOffsetPixels = value; }
    }
}
