using System;
using Mineria.Utils;

/// <summary>
/// Runs an action on the next frame, once the frame that asked has been drawn.
/// </summary>
public static class NextFrame
{
    public static void Run(Action action)
    {
        UpdateManager.BeginInvoke(action);
    }
}
