// Stand-in for 2D Toolkit's tk2dSpriteAnimationFrame: the sprite shown by one frame of a clip.
public class tk2dSpriteAnimationFrame
{
    public tk2dSpriteCollectionData spriteCollection;
    public int spriteId;
}
