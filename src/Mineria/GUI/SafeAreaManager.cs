using System.Collections.Generic;
using UnityEngine;

namespace Mineria.GUI
{
    /// <summary>
    /// Keeps objects at the screen's edges inside the safe area: a registered object moves inward from its
    /// edge by the area's inset there plus its margin, and moves back when its key is unregistered. The
    /// stand-in's screen has no cut-outs, so the safe area is the whole screen and only the margin applies.
    /// </summary>
    public static class SafeAreaManager
    {
        public enum SafeAreaEdge { Left, Right }

        private static readonly Dictionary<string, List<KeyValuePair<Transform, float>>> moved = new Dictionary<string, List<KeyValuePair<Transform, float>>>();

        public static void RegisterObject(GameObject go, string key, SafeAreaEdge edge, int margin = 0)
        {
            float shift = edge == SafeAreaEdge.Left ? margin : -margin;
            if (!moved.TryGetValue(key, out List<KeyValuePair<Transform, float>> list))
                moved[key] = list = new List<KeyValuePair<Transform, float>>();
            list.Add(new KeyValuePair<Transform, float>(go.transform, shift));
            go.transform.localPosition += new Vector3(shift, 0f, 0f);
        }

        public static void RegisterChildren(GameObject parent, string key, SafeAreaEdge edge)
        {
            foreach (Transform child in parent.transform)
                RegisterObject(child.gameObject, key, edge);
        }

        public static void UnregisterObjects(string key)
        {
            if (!moved.TryGetValue(key, out List<KeyValuePair<Transform, float>> list))
                return;
            moved.Remove(key);
            foreach (KeyValuePair<Transform, float> entry in list)
                if (entry.Key != null)
                    entry.Key.localPosition -= new Vector3(entry.Value, 0f, 0f);
        }
    }
}
