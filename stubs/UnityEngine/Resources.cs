// Part of the stand-in for the Unity engine: Resources. No assets are shipped, so every path loads
// a blank placeholder prefab named after its last part (see Engine).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, GameObject> loaded = new Dictionary<string, GameObject>();

        public static Object Load(string path)
        {
            if (!loaded.TryGetValue(path, out GameObject prefab) || prefab == null) loaded[path] = prefab = Engine.Placeholder(path);
            return prefab;
        }
    }
}
