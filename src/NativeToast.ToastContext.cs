using UnityEngine;

public sealed partial class NativeToast
{
    private sealed partial class ToastContext
    {
        // Runs on the activity's side: shows the message as a short Android toast.
        internal void ShowToast()
        {
            using (AndroidJavaClass toast = new AndroidJavaClass("android.widget.Toast"))
                toast.CallStatic<AndroidJavaObject>("makeText", currentActivity, message, 0).Call("show");
        }
    }
}
