using Mineria.GUI;
using Mineria.Utils;

/// <summary>
/// A short message over the screen: cfz's goes away by itself after a few seconds, cga's when tapped.
/// </summary>
public sealed class MessageBox2 : UIDialog
{
    private const float ShowSeconds = 3f;

    public static MessageBox2 cfz(string message)
    {
        return CreateDialog<MessageBox2>(DialogHelper.GetRootObject(), "MessageBox2", message, false);
    }

    public static MessageBox2 cfz(ServerErrorCode error)
    {
        return cfz(ast.jnc(error));
    }

    public static MessageBox2 cga(string message)
    {
        return CreateDialog<MessageBox2>(DialogHelper.GetRootObject(), "MessageBox2", message, true);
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
