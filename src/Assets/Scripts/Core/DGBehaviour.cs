/*
 * Base MonoBehaviour, extended by Config, that adds a public integer objectId.
 */
using UnityEngine;

namespace DG.Core
{
    public class DGBehaviour : MonoBehaviour
    {
        public int objectId;
    }
}
