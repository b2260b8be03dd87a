// Stand-in for 2D Toolkit's tk2dTextMesh: a text label. Headless it keeps its text, colour, maxChars and sorting
// order; there is no font, so nothing is measured (estimated bounds are empty) and Commit has no mesh to rebuild.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
    private string _text = "";
    private Color _color = Color.white;
    private int _maxChars = 16;
    private int sortingOrder;

    public string text
    {
        get { return _text; }
        set { _text = value; }
    }

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public int maxChars
    {
        get { return _maxChars; }
        set { _maxChars = value; }
    }

    public int SortingOrder
    {
        get { return sortingOrder; }
        set { sortingOrder = value; }
    }

    public void Commit()
    {
        // Headless: the text is kept as set; there is no mesh to rebuild.
    }

    public Bounds GetEstimatedMeshBoundsForString(string str)
    {
        return new Bounds(Vector3.zero, Vector3.zero);
    }
}
