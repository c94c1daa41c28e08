using System.Linq;
using System.Text;
using Mineria.Network;
using UnityEngine;

/// <summary>
/// Helpers on objects of the UI and the scene, and on strings and numbers.
/// </summary>
public static class MineriaExtensions
{
    /// <summary>Makes the object draggable within its scroll view by a grip on the handle, placed at offset and named by its index.</summary>
    public static void AddDraggableComponents(this GameObject go, GameObject handle, Vector3 offset, int index)
    {
        GameObject grip = PrefabUtils.AddPrefabChild("DragHandle", handle);
        grip.name = "DragHandle" + index;
        grip.transform.localPosition = offset;
        grip.AddComponent<UIDragScrollView>();
    }

    /// <summary>
    /// The descendant at the path (one child name per part); the object itself for an empty path, null if
    /// a part is missing.
    /// </summary>
    public static GameObject GetChild(this GameObject root, params object[] path)
    {
        Transform t = root.transform;
        foreach (object part in path)
        {
            if (t == null)
                return null;
            t = t.Find(part.ToString());
        }
        return t == null ? null : t.gameObject;
    }

    public static GameObject GetChild(this Component root, params object[] path)
    {
        return root.gameObject.GetChild(path);
    }

    public static T GetChild<T>(this GameObject root, params object[] path)
    {
        GameObject child = root.GetChild(path);
        return child == null ? default(T) : child.GetComponent<T>();
    }

    public static T GetChild<T>(this Component root, params object[] path)
    {
        return root.gameObject.GetChild<T>(path);
    }

    public static UIEventListener GetEventListener(this GameObject root, params object[] path)
    {
        return UIEventListener.Get(root.GetChild(path));
    }

    public static UIEventListener GetEventListener(this Component root, params object[] path)
    {
        return root.gameObject.GetEventListener(path);
    }

    /// <summary>
    /// Shows the object's widgets grey, or in their plain colour again.
    /// </summary>
    public static void Grayscale(this GameObject root, bool grayscale)
    {
        foreach (UIWidget widget in root.GetComponentsInChildren<UIWidget>(true))
            widget.color = grayscale ? Color.gray : Color.white;
    }

    /// <summary>
    /// The first descendant of that name, depth first (on a placeholder made as its child if there is none).
    /// </summary>
    public static GameObject FindChildByName(this GameObject root, string name)
    {
        Transform found = _FindByName(root.transform, name) ?? root.transform.Find(name);
        return found == null ? null : found.gameObject;
    }

    private static Transform _FindByName(Transform root, string name)
    {
        foreach (Transform child in root)
        {
            Transform found = child.name == name ? child : _FindByName(child, name);
            if (found != null)
                return found;
        }
        return null;
    }

    public static GameObject FindChildByTag(this GameObject root, string tag)
    {
        foreach (Transform child in root.transform)
        {
            GameObject found = child.CompareTag(tag) ? child.gameObject : child.gameObject.FindChildByTag(tag);
            if (found != null)
                return found;
        }
        return null;
    }

    public static T FindChildComponentByName<T>(this GameObject root, string name)
    {
        GameObject child = root.FindChildByName(name);
        return child == null ? default(T) : child.GetComponent<T>();
    }

    public static T FindChildComponentByTag<T>(this GameObject root, string tag)
    {
        GameObject child = root.FindChildByTag(tag);
        return child == null ? default(T) : child.GetComponent<T>();
    }

    /// <summary>
    /// The box around every renderer of the object and its descendants.
    /// </summary>
    public static Bounds GetOutermostRendererBounds(this GameObject root)
    {
        Renderer[] renderers = root.GetComponentsInChildren<Renderer>();
        if (renderers.Length == 0)
            return new Bounds(root.transform.position, Vector3.zero);
        Bounds bounds = renderers[0].bounds;
        foreach (Renderer renderer in renderers)
            bounds.Encapsulate(renderer.bounds);
        return bounds;
    }

    /// <summary>
    /// The renderer drawn last: the one of the highest sorting order.
    /// </summary>
    public static Renderer GetTopLevelRenderer(this GameObject root)
    {
        return root.GetComponentsInChildren<Renderer>().OrderBy(r => r.sortingOrder).LastOrDefault();
    }

    /// <summary>
    /// Puts the object and its descendants on whole-unit positions at scale one.
    /// </summary>
    public static void MakePixelPerfect(this GameObject root)
    {
        Vector3 p = root.transform.localPosition;
        root.transform.localPosition = new Vector3(Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.y), Mathf.RoundToInt(p.z));
        root.transform.localScale = Vector3.one;
        foreach (Transform child in root.transform)
            child.gameObject.MakePixelPerfect();
    }

    public static void SetWidgetSize(this GameObject root, int width, int height)
    {
        UIWidget widget = root.GetComponent<UIWidget>();
        widget.width = width;
        widget.height = height;
    }

    public static void SetLayerRecursively(this GameObject root, int layer)
    {
        root.layer = layer;
        foreach (Transform child in root.transform)
            child.gameObject.SetLayerRecursively(layer);
    }

    /// <summary>
    /// The angle brought into -180 (included) to 180 degrees.
    /// </summary>
    public static float RegulateAngle(float degrees)
    {
        degrees %= 360f;
        return degrees >= 180f ? degrees - 360f : degrees < -180f ? degrees + 360f : degrees;
    }

    /// <summary>
    /// The text cut to at most length characters, ending in "..." when cut.
    /// </summary>
    public static string LimitLengthTo(this string text, int length)
    {
        return text == null || text.Length <= length ? text : text.Substring(0, length - 3) + "...";
    }

    /// <summary>
    /// The text of a localization key.
    /// </summary>
    public static string Localize(this string key)
    {
        return Localization.Get(key);
    }

    public static string RemoveWhitespace(string text)
    {
        return new string(text.Where(c => !char.IsWhiteSpace(c)).ToArray());
    }

    public static string ToJson<T>(T value)
    {
        return DataSerializer.Serialize(value);
    }

    public static string ToRomanString(int number)
    {
        int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
        string[] numerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
        StringBuilder text = new StringBuilder();
        for (int i = 0; i < values.Length; i++)
            for (; number >= values[i]; number -= values[i])
                text.Append(numerals[i]);
        return text.ToString();
    }
}
