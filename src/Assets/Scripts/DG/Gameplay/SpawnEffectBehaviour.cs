/*
 * Removes its own game object one second after Start, by having Invoke call Kill by name.
 */
using UnityEngine;

namespace DG.Gameplay
{
    public class SpawnEffectBehaviour : MonoBehaviour
    {
        public SpawnEffectBehaviour()
        {

        }

        // Use this for initialization
        void Start()
        {
            // The string must match the Kill method name, because Invoke looks the method up by
            // name.
            Invoke("Kill", 1);
        }
        private void PlayAnim()
        {
            Animator animatorComponent = gameObject.GetComponent<Animator>();
            if (animatorComponent)
            {
                animatorComponent.Play("SpawnEffect");
            }
        }

        private void Kill()
        {
            Destroy(gameObject);
        }

        void OnDestroy() { }
    }
}
