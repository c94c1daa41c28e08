using System;
using Mineria.GUI;

/// <summary>
/// Asks to confirm paying gems: a title, a message, and a button with its label and the gem cost;
/// the button runs what OnConfirm was given, the other one only closes.
/// </summary>
public sealed class ConfirmDialog : UIDialog
{
    private Action confirmed;

    public static ConfirmDialog Show(string title, string message, string buttonKey, long gemCost)
    {
        return CreateDialog<ConfirmDialog>(DialogHelper.GetRootObject(), "ConfirmDialog", title, message, buttonKey, gemCost);
    }

    public ConfirmDialog OnConfirm(Action action)
    {
        confirmed = action;
        return this;
    }

    private void _InitializeDialog(string title, string message, string buttonKey, long gemCost)
    {
        DialogObject.GetChild<UILabel>("Title").text = title;
        DialogObject.GetChild<UILabel>("Message").text = message;
        DialogObject.GetChild<UILabel>("Yes", "Label").text = Localization.Get(buttonKey);
        DialogObject.GetChild<UILabel>("Yes", "Cost").text = gemCost.ToString();
        UIEventListener.Get(DialogObject.GetChild("Yes")).onClick = go =>
        {
            CloseDialog();
            confirmed?.Invoke();
        };
        UIEventListener.Get(DialogObject.GetChild("No")).onClick = go => CloseDialog();
    }
}
