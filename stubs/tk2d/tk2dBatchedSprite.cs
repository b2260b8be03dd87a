// Stand-in for 2D Toolkit's tk2dBatchedSprite: one sprite drawn by a tk2dStaticSpriteBatcher, placed by relativeMatrix.
using UnityEngine;

public class tk2dBatchedSprite
{
    public tk2dSpriteCollectionData spriteCollection;
    public int spriteId;
    public Color color = Color.white;
    public Matrix4x4 relativeMatrix;
}
