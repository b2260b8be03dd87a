// Stand-in for 2D Toolkit's tk2dSprite: a plain sprite (see tk2dBaseSprite).
using UnityEngine;

public class tk2dSprite : tk2dBaseSprite
{
    // A new GameObject with a sprite showing the texture (a one-sprite collection named after the texture).
    public static GameObject CreateFromTexture(Texture texture, tk2dSpriteCollectionSize size, Rect rect, Vector2 anchor)
    {
        GameObject go = new GameObject("Sprite");
        tk2dSprite sprite = go.AddComponent<tk2dSprite>();
        sprite.SetSprite(new tk2dSpriteCollectionData(), texture != null ? texture.name : "");
        return go;
    }
}
