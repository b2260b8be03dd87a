// Stand-in for 2D Toolkit's tk2dSpriteCollectionSize: how sprite pixels map to world units when a sprite is made
// at run time; the game only asks for the tk2dCamera's pixel-perfect size.
public class tk2dSpriteCollectionSize
{
    public static tk2dSpriteCollectionSize ForTk2dCamera()
    {
        return new tk2dSpriteCollectionSize();
    }
}
