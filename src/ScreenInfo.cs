using System.Threading;
using UnityEngine;

/// <summary>
/// The screen as the UI sees it: the UI root scales the screen's height into its allowed range, so one UI
/// unit takes GetPixelsPerUnit() pixels.
/// </summary>
public static class ScreenInfo
{
    public static float GetPixelsPerUnit()
    {
        UIRoot uiRoot = Object.FindObjectOfType<UIRoot>();
        if (uiRoot == null)
            return 1f;
        return Screen.height / (float)Mathf.Clamp(Screen.height, uiRoot.minimumHeight, uiRoot.maximumHeight);
    }

    /// <summary>
    /// The screen's size in UI units.
    /// </summary>
    public static Vector2 GetSize()
    {
        return new Vector2(Screen.width, Screen.height) / GetPixelsPerUnit();
    }

    /// <summary>
    /// The id of the thread this runs on.
    /// </summary>
    public static int GetThreadId()
    {
        return Thread.CurrentThread.ManagedThreadId;
    }

    /// <summary>
    /// The value saved under that key (jij), or the type's default when none is.
    /// </summary>
    public static T jim<T>(string key)
    {
        string saved = PlayerPrefs.GetString(key);
        return saved.Length == 0 ? default(T) : Mineria.Network.DataSerializer.Deserialize<T>(saved);
    }

    public static void jij<T>(T value, string key)
    {
        PlayerPrefs.SetString(key, Mineria.Network.DataSerializer.Serialize(value));
    }

    /// <summary>
    /// This device's id, made on first use and kept in PlayerPrefs.
    /// </summary>
    public static string GetDeviceId()
    {
        string id = PlayerPrefs.GetString("DeviceId");
        if (id.Length == 0)
        {
            PlayerPrefs.SetString("DeviceId", id = System.Guid.NewGuid().ToString("N"));
        }
        return id;
    }

    /// <summary>
    /// The device's advertising id, which this platform does not have: empty.
    /// </summary>
    public static string GetAdvertisingId()
    {
        return string.Empty;
    }

    /// <summary>
    /// The token for push notifications to this device, which this platform does not give: empty.
    /// </summary>
    public static string GetPushToken()
    {
        return string.Empty;
    }
}
