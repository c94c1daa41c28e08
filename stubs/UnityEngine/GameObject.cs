// Part of the stand-in for the Unity engine: GameObject. Objects made from a placeholder prefab
// (see Engine) make a component that is looked up and missing, instead of answering null.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool placeholder, asset;
        bool activeSelfValue = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Attach(new Transform());
            Engine.objects.Add(this);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here, whereas Unity throws when the tag isn't defined in the
        /// project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string tag) => this.tag == tag;

        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && !destroyed &&
            (transform.parent == null ? !asset : transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            Engine.SyncTree(this);
        }

        internal void SetActiveQuietly(bool value) => activeSelfValue = value;

        internal Component Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
            if (c is Transform t) transform = t;
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = Attach((Component)Activator.CreateInstance(type, true));
            if (c is MonoBehaviour b) Engine.Sync(b);
            return c;
        }

        Component Find(Type type, bool make) =>
            components.FirstOrDefault(type.IsInstanceOfType) ??
            (make && placeholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract ? AddComponent(type) : null);

        public T GetComponent<T>() => (T)(object)Find(typeof(T), true);
        public Component GetComponent(Type type) => Find(type, true);
        public bool TryGetComponent<T>(out T component) => (component = (T)(object)Find(typeof(T), false)) != null;
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        IEnumerable<GameObject> Tree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform child in transform.children.ToArray())
                foreach (GameObject o in child.gameObject.Tree(includeInactive)) yield return o;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) =>
            Tree(includeInactive).SelectMany(o => o.components).OfType<T>().FirstOrDefault() ?? GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Tree(includeInactive).SelectMany(o => o.components).OfType<T>().ToArray();
        public T GetComponentInParent<T>()
        {
            // Inactive objects are searched too, whereas Unity's overload without includeInactive
            // skips components on inactive GameObjects.
            for (Transform t = transform; t != null; t = t.parent)
                if (t.gameObject.components.OfType<T>().FirstOrDefault() is T c) return c;
            return default;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            if (!activeInHierarchy) return;
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
                received |= Engine.Send(b, methodName, value, out _);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // options is ignored, so nothing is logged when no object receives the message,
            // whereas Unity logs an error under RequireReceiver.
            foreach (GameObject o in Tree(false).ToArray()) o.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }

        public static GameObject Find(string name)
        {
            string[] path = name.TrimStart('/').Split('/', 2);
            foreach (GameObject o in Engine.objects.ToArray())
            {
                if (!o.activeInHierarchy || o.name != path[0]) continue;
                if (path.Length == 1) return o;
                Transform t = o.transform.parent == null ? o.transform.Find(path[1], false) : null;
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
    }
}
