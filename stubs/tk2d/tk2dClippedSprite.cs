// Stand-in for 2D Toolkit's tk2dClippedSprite: a sprite drawn clipped to a rectangle (see tk2dBaseSprite).
public class tk2dClippedSprite : tk2dBaseSprite
{
}
