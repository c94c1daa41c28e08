using System;
using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A message that blocks the screen: closed by its "OK" button (which then runs the action given), or by a
/// tap anywhere when it may be dismissed; with neither it stays.
/// </summary>
public sealed class MessageBox : UIDialog
{
    private Action onOk;

    public static MessageBox Show(string title, string message, Action onOk, bool showOk)
    {
        return CreateDialog<MessageBox>(DialogHelper.GetRootObject(), "MessageBox", title, message, onOk, false, showOk);
    }

    public static MessageBox Show(string title, string message, bool tapToDismiss, bool showOk)
    {
        return CreateDialog<MessageBox>(DialogHelper.GetRootObject(), "MessageBox", title, message, null, tapToDismiss, showOk);
    }

    private void _InitializeDialog(string title, string message, Action onOk, bool tapToDismiss, bool showOk)
    {
        this.onOk = onOk;
        _backgroundMode = tapToDismiss ? BackgroundMode.BlockedAndTapToDismiss : BackgroundMode.Blocked;
        DialogObject.GetChild<UILabel>("Title").text = title;
        DialogObject.GetChild<UILabel>("Message").text = message;
        if (showOk)
            UIEventListener.Get(DialogObject.GetChild("OK")).onClick = _OnOk;
    }

    private void _OnOk(GameObject sender)
    {
        CloseDialog();
        if (onOk != null)
            onOk();
    }
}
