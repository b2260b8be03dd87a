using UnityEngine;

namespace PridaTor.FSM
{
    /// <summary>
    /// Component holding the state machine of an item (required by the units).
    /// The units' behaviours run on their PlayMakerFSM; nothing in the game drives this one.
    /// </summary>
    public class FSMSystem : MonoBehaviour
    {
    }
}
