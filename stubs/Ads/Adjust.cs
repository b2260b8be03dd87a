// Stands in for the Adjust SDK's script of the Adjust prefab (install and event attribution). No call reaches it.
using UnityEngine;

public class Adjust : MonoBehaviour
{
}
