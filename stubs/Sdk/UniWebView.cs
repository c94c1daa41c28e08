// Stand-in for the UniWebView plugin: a web view that opens nothing; loading and showing print what would open.
using System;
using UnityEngine;

public sealed class UniWebView : MonoBehaviour
{
    public bool autoShowWhenLoadComplete;
    public UniWebViewEdgeInsets insets = new UniWebViewEdgeInsets(0, 0, 0, 0);
    private string url;

    /// <summary>
    /// This ignores the color, whereas the plugin sets the view's background.
    /// </summary>
    public void SetBackgroundColor(Color color)
    {
    }

    public void load(string url)
    {
        this.url = url;
    }

    public void Show()
    {
        Console.WriteLine("UniWebView " + url + " insets " + insets.top + "," + insets.right + "," + insets.bottom + "," + insets.left);
    }
}

public sealed class UniWebViewEdgeInsets
{
    public readonly int top, right, bottom, left;

    public UniWebViewEdgeInsets(int top, int right, int bottom, int left)
    {
        this.top = top;
        this.right = right;
        this.bottom = bottom;
        this.left = left;
    }
}

public static class UniWebViewHelper
{
    public static int screenHeight
    {
        get { return Screen.height; }
    }

    public static int screenWidth
    {
        get { return Screen.width; }
    }
}
