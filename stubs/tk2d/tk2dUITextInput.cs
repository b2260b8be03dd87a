// Stand-in for 2D Toolkit's tk2dUITextInput: a text field; headless there is no keyboard, the host or a test sets Text.
using UnityEngine;

public class tk2dUITextInput : MonoBehaviour
{
    private string text = "";

    public string Text
    {
        get { return text; }
        set { text = value; }
    }
}
