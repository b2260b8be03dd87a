// Stand-in for 2D Toolkit's tk2dSpriteAnimation: the clip library an animator plays from. The animation assets
// are not in the source: the host gives an animator the clips it needs (an animator without them plays nothing).
public class tk2dSpriteAnimation
{
    public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

    public tk2dSpriteAnimationClip GetClipByName(string name)
    {
        foreach (tk2dSpriteAnimationClip clip in clips)
        {
            if (clip.name == name)
            {
                return clip;
            }
        }
        return null;
    }
}
