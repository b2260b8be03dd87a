// Stands in for Unity's input (UnityEngine.Input): the pointer (mouse or first touch) only.
// The host presses, moves and releases it (PointerDown, PointerMove, PointerUp); each change is seen by the
// scripts from the next frame on, and a press or a release is "down"/"up" during that frame only.
namespace UnityEngine
{
    public static class Input
    {
        private static bool held;
        private static int downFrame = -1;
        private static int upFrame = -1;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && downFrame == Host.Frame;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && held;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && upFrame == Host.Frame;
        }

        public static void PointerDown(Vector3 screenPosition)
        {
            Host.Later(() => { mousePosition = screenPosition; held = true; downFrame = Host.Frame; });
        }

        public static void PointerMove(Vector3 screenPosition)
        {
            Host.Later(() => { mousePosition = screenPosition; });
        }

        public static void PointerUp()
        {
            Host.Later(() => { held = false; upFrame = Host.Frame; });
        }
    }
}
