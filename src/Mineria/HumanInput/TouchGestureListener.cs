using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mineria.HumanInput
{
    /// <summary>
    /// The screen's touch gestures: each kind goes to its handlers by priority, highest first,
    /// until one takes it; handlers listening to the UI also get the gestures made on widgets.
    /// </summary>
    public static class TouchGestureListener
    {
        public delegate bool DragHandler(TouchGesturePhase phase, Vector3 start, Vector3 current);
        public delegate bool TapHandler(Vector3 position);
        public delegate bool PinchHandler(TouchGesturePhase phase, Vector3 startFirst, Vector3 startSecond, Vector3 currentFirst, Vector3 currentSecond);
        public delegate bool ScrollWheelHandler(float delta);

        /// <summary>Seconds without a touch after which the player counts as idle.</summary>
        public static float IdleThreshold = 60f;

        static readonly List<KeyValuePair<int, Delegate>> handlers = new List<KeyValuePair<int, Delegate>>();
        static readonly List<Delegate> fromUI = new List<Delegate>();

        static void Register(int priority, Delegate handler)
        {
            handlers.Add(new KeyValuePair<int, Delegate>(priority, handler));
            handlers.Sort((a, b) => b.Key.CompareTo(a.Key));
        }

        static void Unregister(Delegate handler)
        {
            handlers.RemoveAll(each => each.Value.Equals(handler));
            fromUI.Remove(handler);
        }

        public static void RegisterDragHandler(int priority, DragHandler handler) { Register(priority, handler); }
        public static void RegisterTapHandler(int priority, TapHandler handler) { Register(priority, handler); }
        public static void RegisterPinchHandler(int priority, PinchHandler handler) { Register(priority, handler); }
        public static void RegisterScrollWheelHandler(int priority, ScrollWheelHandler handler) { Register(priority, handler); }
        public static void UnregisterDragHandler(DragHandler handler) { Unregister(handler); }
        public static void UnregisterTapHandler(TapHandler handler) { Unregister(handler); }
        public static void UnregisterPinchHandler(PinchHandler handler) { Unregister(handler); }
        public static void UnregisterScrollWheelHandler(ScrollWheelHandler handler) { Unregister(handler); }

        public static void ListenToEventsFromUI(DragHandler handler, bool listen) { Listen(handler, listen); }
        public static void ListenToEventsFromUI(PinchHandler handler, bool listen) { Listen(handler, listen); }

        static void Listen(Delegate handler, bool listen)
        {
            fromUI.Remove(handler);
            if (listen)
                fromUI.Add(handler);
            if (UICamera.genericEventHandler == null)
                UICamera.genericEventHandler = new GameObject("TouchGestureListener", typeof(FromUI));
        }

        /// <summary>A drag made on a widget goes to the handlers listening to the UI, highest priority first, until one takes it.</summary>
        static void Drag(TouchGesturePhase phase, Vector3 start, Vector3 current)
        {
            foreach (KeyValuePair<int, Delegate> each in handlers.ToArray())
            {
                if (each.Value is DragHandler handler && fromUI.Contains(handler) && handler(phase, start, current))
                    return;
            }
        }

        /// <summary>Gets a copy of the UI's events (UICamera.genericEventHandler) and makes drags of its presses and drags.</summary>
        sealed class FromUI : MonoBehaviour
        {
            bool dragging;
            Vector3 start;

            void OnPress(bool pressed)
            {
                if (pressed)
                    start = UICamera.lastTouchPosition;
                else if (dragging)
                    Drag(TouchGesturePhase.Stop, start, UICamera.lastTouchPosition);
                dragging = false;
            }

            void OnDrag(Vector2 delta)
            {
                if (!dragging)
                    Drag(TouchGesturePhase.Start, start, start);
                dragging = true;
                Drag(TouchGesturePhase.Progress, start, UICamera.lastTouchPosition);
            }
        }
    }
}
