using System;
using Mineria.Utils;

/// <summary>
/// Runs an action after the network's waiting replies of this frame have been handled: on the next frame.
/// </summary>
public static class AfterReplies
{
    public static void Run(Action action)
    {
        UpdateManager.BeginInvoke(action);
    }
}
