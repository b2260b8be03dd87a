// Stand-in for 2D Toolkit's tk2dSystem: the current asset platform ("1x", "2x") and loading tk2d assets by name,
// which here come from the engine stand-in's Resources (what the host registered, else a blank asset).
using UnityEngine;

public class tk2dSystem
{
    public static string CurrentPlatform { get; set; }

    public static T LoadResourceByName<T>(string name) where T : Object
    {
        return Resources.Load<T>(name);
    }
}
