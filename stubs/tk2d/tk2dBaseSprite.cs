// Stand-in for 2D Toolkit's tk2dBaseSprite, the base of its sprite components: headless, a sprite keeps its
// collection, sprite id (and so its name), colour, scale (FlipX/FlipY are the signs of the scale) and sorting order.
using UnityEngine;

public abstract class tk2dBaseSprite : MonoBehaviour
{
    private tk2dSpriteCollectionData collection;
    private int _spriteId;
    private Color _color = Color.white;
    private Vector3 _scale = new Vector3(1f, 1f, 1f);
    private int sortingOrder;

    public tk2dSpriteCollectionData Collection
    {
        get { return collection; }
    }

    public int spriteId
    {
        get { return _spriteId; }
        set { _spriteId = value; }
    }

    public tk2dSpriteDefinition CurrentSprite
    {
        get
        {
            if (collection == null || _spriteId < 0 || _spriteId >= collection.spriteDefinitions.Length)
            {
                return null;
            }
            return collection.spriteDefinitions[_spriteId];
        }
    }

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    public bool FlipX
    {
        get { return _scale.x < 0f; }
        set { _scale.x = value ? -System.Math.Abs(_scale.x) : System.Math.Abs(_scale.x); }
    }

    public bool FlipY
    {
        get { return _scale.y < 0f; }
        set { _scale.y = value ? -System.Math.Abs(_scale.y) : System.Math.Abs(_scale.y); }
    }

    public int SortingOrder
    {
        get { return sortingOrder; }
        set { sortingOrder = value; }
    }

    public void SetSprite(int newSpriteId)
    {
        _spriteId = newSpriteId;
    }

    public bool SetSprite(string spriteName)
    {
        if (collection == null)
        {
            collection = new tk2dSpriteCollectionData();
        }
        _spriteId = collection.GetSpriteIdByName(spriteName);
        // This always returns true, even when the name matched no sprite, whereas 2D Toolkit
        // returns false for a name it cannot find.
        return true;
    }

    public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
    {
        collection = newCollection;
        _spriteId = newSpriteId;
    }

    public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
    {
        collection = newCollection;
        return SetSprite(spriteName);
    }
}
