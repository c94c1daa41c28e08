using System;

/// <summary>
/// The plain confirmations: a title, a message and a button with its label that runs the action.
/// </summary>
public static class ConfirmDialogs
{
    public static void Show(string title, string message, string buttonKey, Action confirmed)
    {
        ConfirmDialog.Show(title, message, buttonKey, 0).OnConfirm(confirmed);
    }
}
