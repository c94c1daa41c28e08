/*
 * Shows a title and body text in a custom dialog panel as tall as the screen and a third as wide.
 * Show builds the dialog from a prefab under the shared root object, and _InitializeDialog sizes
 * and positions the background, title label and scrolling body label before scheduling
 * OnShowCompleted through UpdateManager.
 */
using UnityEngine;
using Mineria.Network;
using Mineria.GUI;
using Mineria.Utils;

public sealed partial class MessageDialog2 : UIDialog
{
    protected void _InitializeDialog(string title, string info)
    {
        _backgroundMode = BackgroundMode.LightDismiss;
        _fullScreenEffect = FullScreenEffect.Disabled;
        {
            Vector2 screen = ScreenInfo.GetSize();
            UISprite Sp = DialogObject.GetChild<UISprite>(MineriaExtensions_UIPanel.Pattern_Background);
            Sp.height = (int)screen.y;
            Sp.width = (int)(screen.x / 3.0f);
            // Example: on a 1920x1080 screen the panel is 640 wide and 1080 high, and its x offset
            // is 960 + 320 = 1280.
            DialogObject.transform.localPosition = new Vector3(screen.x / 2.0f + Sp.width / 2, 0, DialogObject.transform.localPosition.z);
            DialogObject.GetChild<UILabel>(MineriaExtensions_UIPanel.Pattern_Background, MineriaExtensions_UIPanel.RichLabel.Name,
                    MineriaExtensions_UIPanel.Pattern_Label).text = title;
            UIScrollView sc = DialogObject.GetChild<UIScrollView>(MineriaExtensions_UIPanel.Pattern_ListView);
            UILabel label = sc.GetChild<UILabel>(MineriaExtensions_UIPanel.Pattern_Container);
            label.width = Sp.width - 112;
            // With the same screen the label is 640 - 112 = 528 wide, sits at x = -264, and at y =
            // (1080 - 148) / 2 - 54 = 412.
            label.transform.localPosition = new Vector3(label.width / -2, (screen.y - 148) / 2.0f - 54, 0);
            label.text = info;
        }

        // Completion runs through UpdateManager instead of inline, after the layout above has been
        // applied.
        UpdateManager.BeginInvoke(OnShowCompleted);
    }

    public static MessageDialog2 Show(string title, string info)
    {
        return UIDialog.CreateDialog<MessageDialog2>(DialogHelper.GetRootObject(), MineriaExtensions_UIPanel.Pattern_Prefab_CustomDialog, title, info);
    }
}
