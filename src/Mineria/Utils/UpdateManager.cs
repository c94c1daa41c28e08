using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Mineria.Utils
{
    /// <summary>
    /// Runs the registered IUpdatable callbacks of each update group, the actions given to BeginInvoke and the
    /// coroutines given to BeginCoroutine, all on the engine's frame loop, through a hidden object made on first use.
    /// </summary>
    public static class UpdateManager
    {
        /// <summary>
        /// SECONDS and Low run once a second, Long every two seconds, the others every frame.
        /// </summary>
        public enum UpdateGroup
        {
            Update,
            Default,
            UI,
            eGUI,
            tik,
            SECONDS,
            Low,
            Long
        }

        private static readonly object _lock = new object();
        private static readonly Dictionary<UpdateGroup, List<IUpdatable>> _callbacks = new Dictionary<UpdateGroup, List<IUpdatable>>();
        private static readonly Dictionary<UpdateGroup, float> _nextRun = new Dictionary<UpdateGroup, float>();
        private static readonly List<KeyValuePair<float, Action>> _invokes = new List<KeyValuePair<float, Action>>();
        private static Driver _driver;

        public static void RegisterCallback(IUpdatable callback, UpdateGroup group)
        {
            // The hidden driver is made before anything is registered so the callback can run from
            // the next frame. The first call must be on the engine's main thread, because it
            // creates a GameObject.
            _GetDriver();
            lock (_lock)
            {
                List<IUpdatable> list;
                if (!_callbacks.TryGetValue(group, out list))
                    _callbacks[group] = list = new List<IUpdatable>();
                // A duplicate registration is ignored, so a callback runs at most once per group
                // per due frame.
                if (!list.Contains(callback))
                    list.Add(callback);
            }
        }

        public static void UnregisterCallback(IUpdatable callback, UpdateGroup group)
        {
            lock (_lock)
            {
                List<IUpdatable> list;
                if (_callbacks.TryGetValue(group, out list))
                    list.Remove(callback);
            }
        }

        /// <summary>
        /// Runs the action once, on the first frame at least delay seconds of game time from now (never within
        /// the current call).
        /// </summary>
        public static void BeginInvoke(Action action, float delay = 0f)
        {
            _GetDriver();
            lock (_lock)
                _invokes.Add(new KeyValuePair<float, Action>(Time.time + delay, action));
        }

        public static void BeginCoroutine(IEnumerator routine)
        {
            _GetDriver().StartCoroutine(routine);
        }

        private static Driver _GetDriver()
        {
            if (_driver == null)
            {
                GameObject host = new GameObject(nameof(UpdateManager));
                // This keeps the driver, and every registration, alive across scene loads.
                UnityEngine.Object.DontDestroyOnLoad(host);
                _driver = host.AddComponent<Driver>();
            }
            return _driver;
        }

        private static void _RunFrame()
        {
            // Due work is copied under the lock and run outside it. Callbacks may then register,
            // unregister or call BeginInvoke without changing a list mid-iteration, and other
            // threads are not held while they run.
            List<KeyValuePair<UpdateGroup, IUpdatable[]>> due = new List<KeyValuePair<UpdateGroup, IUpdatable[]>>();
            List<Action> actions = new List<Action>();
            lock (_lock)
            {
                foreach (KeyValuePair<UpdateGroup, List<IUpdatable>> group in _callbacks)
                {
                    float next;
                    // A group with no entry yet runs at once.
                    if (_nextRun.TryGetValue(group.Key, out next) && Time.time < next)
                        continue;
                    float interval = group.Key == UpdateGroup.Long ? 2f : group.Key == UpdateGroup.SECONDS || group.Key == UpdateGroup.Low ? 1f : 0f;
                    // The next run is timed from this frame, not from the last due time, so delays
                    // add up. A frame at 10.03 with a 1s interval makes the group due at 11.03.
                    _nextRun[group.Key] = Time.time + interval;
                    due.Add(new KeyValuePair<UpdateGroup, IUpdatable[]>(group.Key, group.Value.ToArray()));
                }
                for (int i = 0; i < _invokes.Count; i++)
                {
                    if (_invokes[i].Key <= Time.time)
                    {
                        actions.Add(_invokes[i].Value);
                        // Stepping back keeps i on the entry that slid into the removed slot.
                        _invokes.RemoveAt(i--);
                    }
                }
            }
            foreach (KeyValuePair<UpdateGroup, IUpdatable[]> group in due)
            {
                foreach (IUpdatable callback in group.Value)
                {
                    bool registered;
                    // Membership is checked again, so a callback unregistered earlier in the same
                    // frame does not run.
                    lock (_lock)
                        registered = _callbacks[group.Key].Contains(callback);
                    if (registered)
                        _Run(callback.OnUpdate);
                }
            }
            // Invoked actions always run after every due group.
            foreach (Action action in actions)
                _Run(action);
        }

        private static void _Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                // The exception is logged so the rest of the frame's callbacks and actions still
                // run.
                Debug.LogException(e);
            }
        }

        private sealed class Driver : MonoBehaviour
        {
            private void Update()
            {
                _RunFrame();
            }
        }
    }
}
