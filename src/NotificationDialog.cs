/*
 * Shows a short notice with text and an optional icon, then closes itself. _InitializeDialog
 * positions the dialog, starts slide and fade-in tweens, starts the timed close coroutine on the
 * label, and queues a MessageBox2 refresh on UpdateManager. Show and ShowWithIcon differ only in
 * the looked-up dialog name and whether an icon is given.
 */
using System.Collections;
using Mineria.GUI;
using Mineria.Utils;
using UnityEngine;

/// <summary>
/// A short notice that slides in, stays for 2 s and fades out.
/// </summary>
public sealed partial class NotificationDialog : UIDialog, ServiceHub.GUI.IPersistentNotificationDialog
{
    /// <summary>
    /// Created once, so every dialog queues the same delegate for the refresh.
    /// </summary>
    private static System.Action _changeCallback;
	
	private void _InitializeDialog(string message, string icon)
    {
        ShowState state = new ShowState();
        state.dialog = this;
        _backgroundMode = BackgroundMode.Touchable;
		_fullScreenEffect = FullScreenEffect.Disabled;
		
		UILabel label = DialogObject.GetChild<UILabel>(MessageFactory.LookupString(1648886201));
		label.text = message;

        UISprite sprite = DialogObject.GetChild<UISprite>(MessageFactory.LookupString(1648891477));
        if (sprite != null)
        {
            sprite.spriteName = icon;
        }

		// The coroutine runs on the label's component, so it stops if that label's GameObject is
		// destroyed or deactivated.
		label.StartCoroutine(FadeOutAndClose());

        state.screenSize = ScreenInfo.GetSize();

        state.originalPosition = DialogObject.transform.localPosition;

        // Starts at 0.8 of a quarter of the screen height and tweens to 1.1 of it over 0.15 s,
        // keeping the original z. With a height of 800, y goes from 160 to 220.
        DialogObject.transform.localPosition = new Vector3(0, state.screenSize.y / 4.0f * 0.8f, state.originalPosition.z);

		TweenPosition positionTween = TweenPosition.Begin(DialogObject, 0.15f, new Vector3(0, state.screenSize.y / 4.0f * 1.1f, state.originalPosition.z));
        positionTween.AddOnFinished(new EventDelegate.Callback(state.OnMoveFinished));

		TweenAlpha alphaTween = TweenAlpha.Begin(DialogObject, 0.15f, 1);
        alphaTween.from = 0;

		if (_changeCallback == null)
		{
			_changeCallback = RaiseMessageBox;
		}
		
		UpdateManager.BeginInvoke(_changeCallback);
    }

    /// <summary>
    /// Closing takes about 2.5 s in total. The fade is skipped if the dialog was disposed or its
    /// object destroyed in the meantime, but CloseDialog still runs.
    /// </summary>
    private IEnumerator FadeOutAndClose()
    {
        yield return new WaitForSeconds(2.0f);

        if(!IsDisposed && DialogObject)
        {
			TweenAlpha.Begin(DialogObject, 0.5f, 0);
        }

        yield return new WaitForSeconds(0.5f);

        CloseDialog();
    }

    public static NotificationDialog ShowWithIcon(string message, string icon)
    {
        return UIDialog.CreateDialog<NotificationDialog>(DialogHelper.GetRootObject(), MessageFactory.LookupString(1648968692), message, icon);
    }

	/// <summary>
	/// Same as ShowWithIcon with a null icon and a different dialog name.
	/// </summary>
	public static NotificationDialog Show(string message)
	{
		return UIDialog.CreateDialog<NotificationDialog>(DialogHelper.GetRootObject(), MessageFactory.LookupString(1648968686), message, null);
	}

	private static void RaiseMessageBox()
	{
		MessageBox2.Refresh();
	}

	private sealed partial class ShowState
	{
		internal Vector2 screenSize;
		internal Vector3 originalPosition;
		internal NotificationDialog dialog;
	}
}
