// Stand-in for 2D Toolkit's tk2dAnimationAdapter: exposes the colour and scale of the sprite on its GameObject
// as plain values that animations and tweens can drive.
using UnityEngine;

public class tk2dAnimationAdapter : MonoBehaviour
{
    private Color _color = Color.white;
    private Vector3 _scale = new Vector3(1f, 1f, 1f);

    public Color color
    {
        get { return _color; }
        set
        {
            _color = value;
            tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
            if (sprite != null)
            {
                sprite.color = value;
            }
        }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set
        {
            _scale = value;
            tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
            if (sprite != null)
            {
                sprite.scale = value;
            }
        }
    }
}
