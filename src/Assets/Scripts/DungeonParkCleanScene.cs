using UnityEngine;

/// <summary>
/// Script of the DungeonParkCleanScene scene: once the previous scene's objects are gone, loads the scene
/// that GameManager.NextSceneToLoad names.
/// </summary>
public class DungeonParkCleanScene : MonoBehaviour
{
    private void Start()
    {
        Application.LoadLevel(GameManager.Instance.NextSceneToLoad);
    }
}
