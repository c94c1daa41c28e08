using System;
using Mineria.Utils;

/// <summary>
/// Runs an action on the next frame, once the frame that asked has been drawn.
/// </summary>
public static class av
{
    public static void bwh(Action action)
    {
        UpdateManager.BeginInvoke(action);
    }
}
