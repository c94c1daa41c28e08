using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A question with two buttons, "Yes" (0) and "No" (1); the callback set with SetCallback gets the one pressed.
/// </summary>
public sealed class ConfirmDialog2 : UIDialog
{
    /// <summary>
    /// The value is 0 for Yes and 1 for No.
    /// </summary>
    public delegate void ButtonCallback(int button);

    private ButtonCallback callback;

    public static ConfirmDialog2 Open(string title, string message, string yesText = null)
    {
        return CreateDialog<ConfirmDialog2>(DialogHelper.GetRootObject(), "ConfirmDialog2", title, message, yesText);
    }

    /// <summary>
    /// This is optional. With no callback set, a button only closes the dialog.
    /// </summary>
    public void SetCallback(ButtonCallback callback)
    {
        this.callback = callback;
    }

    private void _InitializeDialog(string title, string message, string yesText)
    {
        DialogObject.GetChild<UILabel>("Title").text = title;
        DialogObject.GetChild<UILabel>("Message").text = message;
        // A null yesText keeps the label the Yes button already has.
        if (yesText != null)
            DialogObject.GetChild<UILabel>("Yes", "Label").text = yesText;
        UIEventListener.Get(DialogObject.GetChild("Yes")).onClick = go => _OnButton(0);
        UIEventListener.Get(DialogObject.GetChild("No")).onClick = go => _OnButton(1);
    }

    /// <summary>
    /// The dialog closes before the callback runs, so the callback can open another dialog without
    /// this one in the way.
    /// </summary>
    private void _OnButton(int button)
    {
        CloseDialog();
        if (callback != null)
            callback(button);
    }
}
