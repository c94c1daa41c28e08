// Part of the stand-in for the Unity engine: the Android bridge. There is no Java runtime here, so
// every call does nothing and answers a blank object, an empty string or the type's default.
using System;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }

        static T Blank<T>() => typeof(T) == typeof(string) ? (T)(object)""
            : typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)) ? (T)Activator.CreateInstance(typeof(T), "", new object[0]) : default;

        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) => Blank<T>();
        public T CallStatic<T>(string methodName, params object[] args) => Blank<T>();
        public T Get<T>(string fieldName) => Blank<T>();
        public T GetStatic<T>(string fieldName) => Blank<T>();
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class AndroidJNI
    {
        public static IntPtr FindClass(string name) => IntPtr.Zero;
        public static IntPtr GetStaticFieldID(IntPtr clazz, string name, string sig) => IntPtr.Zero;
        public static int GetStaticIntField(IntPtr clazz, IntPtr fieldID) => 0;
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    // Unity Analytics: nothing is sent from here.
    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, System.Collections.Generic.IDictionary<string, object> eventData) => AnalyticsResult.Ok;
        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature) => AnalyticsResult.Ok;
    }
}
