// Stand-in for 2D Toolkit's tk2dSpriteDefinition: one sprite of a collection; only its name is kept.
public class tk2dSpriteDefinition
{
    public string name;
}
