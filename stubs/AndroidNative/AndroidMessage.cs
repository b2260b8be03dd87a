// Stands in for Android Native's AndroidMessage (a native message box with one button). Headless, the box is written to
// standard output and stays open; the host or a test presses its button with Click(), which dispatches "complete".
using System;
using UnionAssets.FLE;

public class AndroidMessage : EventDispatcher
{
    public string title;
    public string message;
    public string ok;

    public static AndroidMessage Last { get; private set; }

    public static AndroidMessage Create(string title, string message, string ok)
    {
        AndroidMessage box = new AndroidMessage();
        box.title = title;
        box.message = message;
        box.ok = ok;
        Last = box;
        Console.WriteLine("AndroidMessage: " + title + ": " + message + " [" + ok + "]");
        return box;
    }

    public void Click()
    {
        dispatch("complete", null);
    }
}
