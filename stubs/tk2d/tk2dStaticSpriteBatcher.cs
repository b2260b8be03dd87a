// Stand-in for 2D Toolkit's tk2dStaticSpriteBatcher: draws many sprites as one mesh. Headless it keeps its
// batched sprites and flags; there is no mesh (nor collider) to build.
using UnityEngine;

public class tk2dStaticSpriteBatcher : MonoBehaviour
{
    public enum Flags
    {
        GenerateCollider = 1
    }

    public tk2dBatchedSprite[] batchedSprites;

    private Flags flags;

    public void SetFlag(Flags flag, bool value)
    {
        flags = value ? flags | flag : flags & ~flag;
    }

    public void Build()
    {
        // Headless: nothing is drawn, so there is no mesh to build from batchedSprites.
    }
}
