// Stand-in for the engine's player: the commands read on standard input, which stand for the device's
// screen and touch. Objects are named by their path under the UI root, names joined by "/"; a name that
// several active siblings share takes "[n]" (from 1), as "screen" prints it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Mineria.GUI;
using UnityEngine;

public sealed class Commands
{
    private readonly GameObject root;

    public Commands(GameObject root)
    {
        this.root = root;
    }

    /// <summary>
    /// Commands wait until then (seconds of the player's clock) after a "wait".
    /// </summary>
    public double WaitUntil { get; private set; }

    /// <summary>
    /// Runs one command line; false for "quit".
    /// </summary>
    public bool Run(string line, double now)
    {
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return true;
        string rest = words.Length > 1 ? words[1].Trim() : "";
        try
        {
            switch (words[0])
            {
                case "screen":
                    Console.Write(PrintScreen());
                    break;
                case "click":
                    GameObject target = Find(rest);
                    // The target is found by its path rather than by what lies under a touch, so
                    // it gets the press even when another widget covers it or it lies outside a
                    // panel's clip region, which a real touch on the device would not reach.
                    // Press, release and click all go in the same call, with no frame between
                    // them.
                    UICamera.Notify(target, "OnPress", true);
                    UICamera.Notify(target, "OnPress", false);
                    UICamera.Notify(target, "OnClick", null);
                    break;
                case "type":
                    // The path is the longest start of the line that names an input (names may hold spaces).
                    for (int end = rest.Length; ; end = rest.LastIndexOf(' ', end - 1))
                    {
                        if (end <= 0)
                            throw new ArgumentException("no input at " + rest);
                        GameObject field = Find(rest.Substring(0, end), false);
                        if (field != null && field.TryGetComponent(out UIInput input))
                        {
                            input.value = end < rest.Length ? rest.Substring(end + 1) : "";
                            input.Submit();
                            break;
                        }
                    }
                    break;
                case "drag":
                    string[] parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    GameObject dragged = Find(string.Join(" ", parts.Take(parts.Length - 2)));
                    Vector2 delta = new Vector2(Number(parts[parts.Length - 2]), Number(parts[parts.Length - 1]));
                    // The whole delta goes as one OnDrag in one frame, where a real finger moving
                    // over several frames gives one OnDrag each frame, and no OnClick follows the
                    // release.
                    UICamera.Notify(dragged, "OnPress", true);
                    UICamera.Notify(dragged, "OnDrag", delta);
                    UICamera.Notify(dragged, "OnPress", false);
                    break;
                case "wait":
                    WaitUntil = now + Number(rest);
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("unknown command: " + words[0]);
                    break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(words[0] + " failed: " + e.Message);
            Console.Error.WriteLine(e);
        }
        return true;
    }

    private static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    // The active children with the names screen prints for them.
    private static IEnumerable<KeyValuePair<string, GameObject>> Children(GameObject parent)
    {
        List<GameObject> active = new List<GameObject>();
        foreach (Transform child in parent.transform)
            if (child.gameObject.activeSelf)
                active.Add(child.gameObject);
        foreach (GameObject child in active)
        {
            List<GameObject> same = active.FindAll(o => o.name == child.name);
            yield return new KeyValuePair<string, GameObject>(same.Count == 1 ? child.name : child.name + "[" + (same.IndexOf(child) + 1) + "]", child);
        }
    }

    private GameObject Find(string path, bool required = true)
    {
        GameObject current = root;
        foreach (string name in path.Split('/'))
        {
            current = Children(current).FirstOrDefault(c => c.Key == name).Value;
            if (current == null)
                return required ? throw new ArgumentException("nothing at " + path) : null;
        }
        return current;
    }

    private string PrintScreen()
    {
        StringBuilder text = new StringBuilder();
        Print(root, 0, text);
        return text.ToString();
    }

    private static void Print(GameObject parent, int depth, StringBuilder text)
    {
        foreach (KeyValuePair<string, GameObject> child in Children(parent))
        {
            text.Append(' ', depth * 2).Append(child.Key).Append(Shows(child.Value));
            if (Clickable(child.Value))
                text.Append("  [click]");
            text.AppendLine();
            Print(child.Value, depth + 1, text);
        }
    }

    // What the object's widgets show.
    private static string Shows(GameObject go)
    {
        StringBuilder text = new StringBuilder();
        foreach (Component c in go.GetComponents<Component>())
            switch (c)
            {
                case UILabel label:
                    text.Append("  \"").Append(label.text).Append('"');
                    break;
                case UISprite sprite when !string.IsNullOrEmpty(sprite.spriteName):
                    text.Append("  sprite=").Append(sprite.spriteName);
                    break;
                case UIProgressBar bar:
                    text.Append("  value=").Append(bar.value.ToString("0.##", CultureInfo.InvariantCulture));
                    break;
                case UIInput input:
                    text.Append("  input=\"").Append(input.value).Append('"');
                    break;
                case UIPrefabLoader loader when !string.IsNullOrEmpty(loader.Prefab):
                    text.Append("  prefab=").Append(loader.Prefab);
                    break;
            }
        return text.ToString();
    }

    // Something on the object answers a click: a listener or button with a handler, or a component of the
    // game's own with an OnClick.
    private static bool Clickable(GameObject go)
    {
        foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
        {
            if (b is UIEventListener listener ? listener.onClick != null || listener.onPress != null
                : b is UIButton button ? button.onClick.Count > 0
                : b.GetType().GetMethod("OnClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null)
                return true;
        }
        return false;
    }
}
