// Part of the stand-in for the NGUI kit: event delegates, event listeners and the UI camera that sends touch events.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();

    readonly Callback mCallback;

    public EventDelegate(Callback call) { mCallback = call; }

    public void Execute() => mCallback?.Invoke();

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate del in list.ToArray()) del?.Execute();
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        EventDelegate del = list.Find(d => d.mCallback == callback);
        if (del == null) list.Add(del = new EventDelegate(callback));
        return del;
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);

    public VoidDelegate onClick;
    public BoolDelegate onPress;
    public VectorDelegate onDrag;

    void OnClick() => onClick?.Invoke(gameObject);
    void OnPress(bool isPressed) => onPress?.Invoke(gameObject, isPressed);
    void OnDrag(Vector2 delta) => onDrag?.Invoke(gameObject, delta);

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        return listener != null ? listener : go.AddComponent<UIEventListener>();
    }
}

// Put on the UI root's camera object. Touches reach objects through Notify, which sends NGUI's messages
// (OnPress, OnClick, OnDrag …) to an object's components with UICamera.current set.
public class UICamera : MonoBehaviour
{
    static readonly List<UICamera> list = new List<UICamera>();

    public static UICamera current;
    public static Camera currentCamera;

    /// <summary>Gets a copy of every event sent to another object.</summary>
    public static GameObject genericEventHandler;

    /// <summary>Where the last touch is on the screen: a press is at the pressed object, a drag moves it.</summary>
    public static Vector2 lastTouchPosition;

    public static Camera mainCamera => eventHandler != null ? eventHandler.GetComponent<Camera>() : null;

    static UICamera eventHandler => list.Find(c => c != null && c.isActiveAndEnabled);

    void Awake()
    {
        if (GetComponent<Camera>() == null) gameObject.AddComponent<Camera>();
        list.Add(this);
        if (currentCamera == null) currentCamera = GetComponent<Camera>();
    }

    void OnDestroy() => list.Remove(this);

    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null || !go.activeInHierarchy) return;
        UICamera previous = current;
        if (current == null && eventHandler != null)
        {
            current = eventHandler;
            currentCamera = current.GetComponent<Camera>();
        }
        if (funcName == "OnPress" && (bool)obj && currentCamera != null)
            lastTouchPosition = currentCamera.WorldToScreenPoint(go.transform.position);
        else if (funcName == "OnDrag")
            lastTouchPosition += (Vector2)obj;
        try
        {
            go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
            if (genericEventHandler != null && genericEventHandler != go)
                genericEventHandler.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
        }
        finally { current = previous; }
    }
}
