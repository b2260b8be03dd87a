/*
 * Runs a delayed spawn-flag sequence. One second after Start the Animator plays SpawnFlag, and
 * half a second later the spawn point effect starts an endless scale pulse. PlayHighlight flashes
 * the flag colour from black to grey and then to white, and OnDestroy kills the tweens on both
 * adapters.
 */
using Holoville.HOTween;
using UnityEngine;

namespace DG.Gameplay
{
    public class SpawnFlagBehaviour : MonoBehaviour
    {
        public tk2dAnimationAdapter spawnPointEffect;
        public tk2dAnimationAdapter flag;


        void Awake()
        {
        }

        void Start()
        {
            Invoke("PlayAnim", 1);
            Invoke("StartEffectAnim", 1.5f);
        }

        private void PlayAnim()
        {
            Animator animatorComponent = gameObject.GetComponent<Animator>();
            if (animatorComponent)
            {
                animatorComponent.Play("SpawnFlag");
            }
        }

        private void StartEffectAnim()
        {
            HOTween.Kill(spawnPointEffect);
            // The pulse yoyos toward 1.25 every 0.5 seconds from a fixed start of 0.75, so
            // repeated calls begin alike.
            this.spawnPointEffect.scale = new Vector3(0.75f, 0.75f, 1);
            TweenParms p_params = new TweenParms();
            p_params.Prop("scale", new Vector3(1.25f, 1.25f, 1.25f));
            p_params.Loops(-1, LoopType.Yoyo);
            p_params.Ease(EaseType.EaseInCirc);
            HOTween.To(spawnPointEffect, (float) 0.5, p_params);
        }

        void OnDestroy()
        {
            HOTween.Kill(this.spawnPointEffect);
            HOTween.Kill(this.flag);
        }

        public void PlayHighlight()
        {
            // Killing first lets a new highlight restart from black even mid-blink. The
            // 0.23-second step to grey chains to a 0.7-second fade to white in OnBlinkcomplete.
            HOTween.Kill(flag);
            flag.color = Color.black;
            TweenParms parms = new TweenParms();
            parms.Prop("color", new Color(0.75f, 0.75f, 0.75f));
            parms.OnComplete(OnBlinkcomplete);
            HOTween.To(flag, (float) 0.23, parms);
        }

        void OnBlinkcomplete(TweenEvent p_callbackData)
        {
            TweenParms parms = new TweenParms();
            parms.Prop("color", Color.white);
            HOTween.To(flag, (float) 0.7, parms);
        }
    }
}
