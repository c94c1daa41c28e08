public sealed partial class NativeToast {
    public NativeToast() {
    }
    /// <summary>
    /// The context carries the message and the activity object so the runnable built from
    /// context.ShowToast can use them when it runs.
    /// </summary>
    public static void ShowNativeToast(string message) {
        NativeToast.ToastContext context;
        context = new NativeToast.ToastContext();
        context.message = message;
        UnityEngine.AndroidJavaClass playerClass;
        playerClass = new UnityEngine.AndroidJavaClass(MessageFactory.LookupString(1648903945));
        // Reads a static object from the Java class named above, then calls a method on it with an
        // AndroidJavaRunnable wrapping ShowToast.
        context.currentActivity = playerClass.GetStatic<UnityEngine.AndroidJavaObject>(MessageFactory.LookupString(1648903980));
        context.currentActivity.Call(MessageFactory.LookupString(1648913684), new object[]{new UnityEngine.AndroidJavaRunnable(context.ShowToast)});
    }
    private sealed partial class ToastContext {
        internal UnityEngine.AndroidJavaObject currentActivity;
        internal string message;
        public ToastContext() {
        }
    }
}
