// Stand-in for 2D Toolkit's tk2dStaticSpriteBatcher: draws many sprites as one mesh. Headless it keeps its
// batched sprites; there is no mesh (nor collider) to build.
using UnityEngine;

public class tk2dStaticSpriteBatcher : MonoBehaviour
{
    public enum Flags
    {
        GenerateCollider = 1
    }

    public tk2dBatchedSprite[] batchedSprites;

    public void SetFlag(Flags flag, bool value)
    {
        // Headless: there is no mesh (nor collider) for the flags to shape.
    }

    public void Build()
    {
        // Headless: nothing is drawn, so there is no mesh to build from batchedSprites.
    }
}
