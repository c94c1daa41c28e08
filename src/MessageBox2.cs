using System.Linq;
using Mineria.GUI;
using Mineria.Network;
using Mineria.Utils;

/// <summary>
/// A short message over the screen: ShowBriefly's goes away by itself after a few seconds, ShowUntilTapped's when tapped.
/// </summary>
public sealed class MessageBox2 : UIDialog
{
    private const float ShowSeconds = 3f;

    public static MessageBox2 ShowBriefly(string message)
    {
        return CreateDialog<MessageBox2>(DialogHelper.GetRootObject(), "MessageBox2", message, false);
    }

    public static MessageBox2 ShowBriefly(ServerErrorCode error)
    {
        return ShowBriefly(ServerErrorText.Get(error));
    }

    public static MessageBox2 ShowBriefly(BaseResponse response)
    {
        return ShowBriefly(response == null ? ServerErrorCode.ERROR_UNKNOWN : (ServerErrorCode)response.Error.Id);
    }

    public static MessageBox2 ShowUntilTapped(string message)
    {
        return CreateDialog<MessageBox2>(DialogHelper.GetRootObject(), "MessageBox2", message, true);
    }

    /// <summary>
    /// Puts the open message back above every panel, as a notice opened after it would cover it.
    /// </summary>
    public static void Refresh()
    {
        MessageBox2 box = GetFirstDialogOfType(typeof(MessageBox2)) as MessageBox2;
        UIPanel panel = box == null ? null : box.DialogObject.GetComponent<UIPanel>();
        if (panel != null)
            panel.depth = DialogHelper.GetRootObject().GetComponentsInChildren<UIPanel>().Max(p => p.depth) + 1;
    }

    private void _InitializeDialog(string message, bool untilTapped)
    {
        _backgroundMode = untilTapped ? BackgroundMode.BlockedAndTapToDismiss : BackgroundMode.Touchable;
        _fullScreenEffect = FullScreenEffect.Disabled;
        DialogObject.GetChild<UILabel>("Message").text = message;
        if (!untilTapped)
            UpdateManager.BeginInvoke(CloseDialog, ShowSeconds);
    }
}
