// Part of the stand-in for the Unity engine: the frame loop, object bookkeeping, messages and placeholder prefabs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, float time)> pendingDestroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The host calls this once a frame, on one thread: it advances Time by deltaTime seconds, runs
        /// Start, Update, coroutines and LateUpdate, then finishes the frame's Destroy calls.</summary>
        public static void Tick(float deltaTime)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            Time.unscaledTime += deltaTime;
            Time.realtimeSinceStartup += deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            MonoBehaviour[] frame = behaviours.ToArray();
            foreach (MonoBehaviour b in frame)
                if (!b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Send(b, "Start", null, out object result);
                    if (result is IEnumerator routine) b.StartCoroutine(routine);
                }
            foreach (MonoBehaviour b in frame)
                if (b.started && b.isActiveAndEnabled) Send(b, "Update", null, out _);
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.steppedFrame != Time.frameCount && c.Ready) c.Step();
            coroutines.RemoveAll(c => c.done);
            foreach (MonoBehaviour b in frame)
                if (b.started && b.isActiveAndEnabled) Send(b, "LateUpdate", null, out _);
            foreach (var d in pendingDestroys.ToArray())
                if (d.time <= Time.time)
                {
                    pendingDestroys.Remove(d);
                    DestroyNow(d.obj);
                }
        }

        // Calls the method named like the message (no parameter, or one taking value) if the behaviour has one.
        internal static bool Send(MonoBehaviour b, string message, object value, out object result)
        {
            Type type = b.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == message && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                messages[(type, message)] = m;
            }
            result = null;
            if (m == null) return false;
            try { result = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { value }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        // Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object's activity and its enabled flag.
        internal static void Sync(MonoBehaviour b)
        {
            if (b.destroyed) return;
            if (!b.awoken && b.gameObject.activeInHierarchy)
            {
                b.awoken = true;
                behaviours.Add(b);
                Send(b, "Awake", null, out _);
            }
            bool on = b.isActiveAndEnabled;
            if (on == b.onEnabled) return;
            b.onEnabled = on;
            Send(b, on ? "OnEnable" : "OnDisable", null, out _);
        }

        internal static void SyncTree(GameObject root)
        {
            foreach (MonoBehaviour b in Tree(root).SelectMany(o => o.components.OfType<MonoBehaviour>().ToArray()).ToArray()) Sync(b);
            foreach (Coroutine c in coroutines) if (!c.owner.gameObject.activeInHierarchy) c.done = true;
        }

        static IEnumerable<GameObject> Tree(GameObject root) =>
            new[] { root }.Concat(root.transform.children.ToArray().SelectMany(c => Tree(c.gameObject)));

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                GameObject[] tree = Tree(go).ToArray();
                foreach (GameObject o in tree)
                    foreach (Component c in o.components.ToArray()) DestroyNow(c, false);
                foreach (GameObject o in tree)
                {
                    o.destroyed = true;
                    o.transform.destroyed = true;
                    objects.Remove(o);
                }
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is Component c) DestroyNow(c, true);
            else obj.destroyed = true;
        }

        static void DestroyNow(Component c, bool alone)
        {
            if (c is Transform)
            {
                if (alone) Debug.LogError("Can't destroy Transform component of '" + c.name + "'.");
                return;
            }
            if (c is MonoBehaviour b)
            {
                if (b.onEnabled) { b.onEnabled = false; Send(b, "OnDisable", null, out _); }
                if (b.awoken) Send(b, "OnDestroy", null, out _);
                behaviours.Remove(b);
                foreach (Coroutine r in coroutines) if (r.owner == b) r.done = true;
            }
            c.gameObject.components.Remove(c);
            c.destroyed = true;
        }

        internal static Object Instantiate(Object original, Transform parent)
        {
            if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                // This makes a shallow member-wise copy, whereas Unity copies such an object
                // through its serialized data.
                var copy = (Object)original.MemberwiseCloneObject();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = Clone(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            Transform t = clone.transform, s = source.transform;
            // Only local values are copied, so a clone of a child object lands at the child's
            // local pose, whereas Unity keeps the original's world position and rotation.
            t.localPosition = s.localPosition;
            t.localRotation = s.localRotation;
            t.localScale = s.localScale;
            if (parent != null) t.SetParent(parent, false);
            else SyncTree(clone);
            return map[original];
        }

        static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name) { placeholder = source.placeholder, layer = source.layer, tag = source.tag };
            clone.SetActiveQuietly(source.activeSelf);
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (Component c in source.components)
                if (!(c is Transform))
                {
                    Component copy = clone.Attach((Component)Activator.CreateInstance(c.GetType(), true));
                    if (c is Behaviour from) ((Behaviour)copy).enabled = from.enabled;
                    map[c] = copy;
                }
            foreach (Transform child in source.transform.children)
            {
                Transform t = Clone(child.gameObject, map).transform;
                t.SetParentQuietly(clone.transform);
                t.localPosition = child.localPosition;
                t.localRotation = child.localRotation;
                t.localScale = child.localScale;
            }
            return clone;
        }

        // Copies the component's own fields (not delegates or readonly ones), pointing references into the copied tree at their copies.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsDefined(typeof(NonSerializedAttribute)))
                        f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o when map.TryGetValue(o, out Object copy): return copy;
                case Array a:
                    var array = (Array)a.Clone();
                    for (int i = 0; i < array.Length; i++) array.SetValue(Remap(array.GetValue(i), map), i);
                    return array;
                case IList list when value.GetType().IsGenericType:
                    var copyList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) copyList.Add(Remap(item, map));
                    return copyList;
                default: return value;
            }
        }

        // The blank object that stands for a prefab or asset that isn't there, named after the path's last part.
        internal static GameObject Placeholder(string path) =>
            new GameObject(path.Substring(path.LastIndexOf('/') + 1)) { placeholder = true, asset = true };

        internal static Object PlaceholderOf(Type type)
        {
            GameObject go = Placeholder(type.Name);
            return type == typeof(GameObject) || type == typeof(Object) ? go : go.GetComponent(type);
        }
    }
}
