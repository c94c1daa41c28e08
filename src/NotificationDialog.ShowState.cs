using UnityEngine;

public sealed partial class NotificationDialog
{
    private sealed partial class ShowState
    {
        /// <summary>
        /// After the rise past its place, the notice settles back to a quarter screen height.
        /// </summary>
        internal void OnMoveFinished()
        {
            if (!dialog.IsDisposed)
                TweenPosition.Begin(dialog.DialogObject, 0.05f, new Vector3(0, screenSize.y / 4.0f, originalPosition.z));
        }
    }
}
