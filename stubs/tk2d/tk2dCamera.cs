// Stand-in for 2D Toolkit's tk2dCamera: the pixel-perfect camera set-up; it sits beside the Unity Camera it drives.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
}
