// Stand-in for 2D Toolkit's tk2dSlicedSprite: a nine-sliced sprite (see tk2dBaseSprite).
public class tk2dSlicedSprite : tk2dBaseSprite
{
}
