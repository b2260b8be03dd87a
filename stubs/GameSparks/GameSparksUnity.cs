// Stands in for GameSparksUnity, the GameSparks SDK's component on the GameSparksManager prefab:
// it stays across scenes and connects to the server stand-in when it wakes.
using UnityEngine;

public class GameSparksUnity : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        GameSparks.GameSparksApi.beginConnect();
    }
}
