// Stand-in for 2D Toolkit's tk2dSpriteAnimator: plays clips of its Library on the sprite of its GameObject with the
// engine stand-in's frames (scaled time): a looping clip runs until stopped, a clip played once stops on its last
// frame and raises AnimationCompleted. Playing a clip the library does not hold does nothing.
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
    public tk2dSpriteAnimation Library;
    public int DefaultClipId;

    public System.Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

    private tk2dSpriteAnimationClip currentClip;
    private float clipTime;
    private bool playing;

    public tk2dSpriteAnimationClip CurrentClip
    {
        get { return currentClip; }
    }

    // Seconds played into the current clip.
    public float ClipTimeSeconds
    {
        get { return clipTime; }
    }

    // The sprite the animator drives: the one on its GameObject (one is added when there is none).
    public tk2dBaseSprite Sprite
    {
        get
        {
            tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
            if (sprite == null)
            {
                sprite = gameObject.AddComponent<tk2dSprite>();
            }
            return sprite;
        }
    }

    public void Play()
    {
        if (currentClip != null)
        {
            Play(currentClip);
        }
        else if (Library != null && DefaultClipId >= 0 && DefaultClipId < Library.clips.Length)
        {
            Play(Library.clips[DefaultClipId]);
        }
    }

    public void Play(string name)
    {
        tk2dSpriteAnimationClip clip = Library != null ? Library.GetClipByName(name) : null;
        if (clip != null)
        {
            Play(clip);
        }
    }

    private void Play(tk2dSpriteAnimationClip clip)
    {
        if (clip == currentClip && playing)
        {
            return;
        }
        currentClip = clip;
        clipTime = 0f;
        playing = true;
        ShowFrame();
    }

    public void Stop()
    {
        playing = false;
    }

    private void Update()
    {
        if (!playing)
        {
            return;
        }
        clipTime += Time.deltaTime;
        float duration = currentClip.Duration;
        if (currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && clipTime >= duration)
        {
            clipTime = duration;
            playing = false;
            ShowFrame();
            if (AnimationCompleted != null)
            {
                AnimationCompleted(this, currentClip);
            }
            return;
        }
        ShowFrame();
    }

    private void ShowFrame()
    {
        int count = currentClip.frames.Length;
        if (count == 0)
        {
            return;
        }
        int frame = (int)(clipTime * currentClip.fps);
        frame = currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Loop ? frame % count : System.Math.Min(frame, count - 1);
        tk2dSpriteAnimationFrame current = currentClip.frames[frame];
        if (current.spriteCollection != null)
        {
            Sprite.SetSprite(current.spriteCollection, current.spriteId);
        }
        else
        {
            Sprite.SetSprite(current.spriteId);
        }
    }
}
