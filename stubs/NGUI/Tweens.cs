// Part of the stand-in for the NGUI kit: tweens, which move their value a step each frame and then run onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    float mFactor;

    public List<EventDelegate> onFinished = new List<EventDelegate>();
    public float duration = 1f;

    void Update()
    {
        // The tween always plays once and linearly, on unscaled time, with no delay, animation
        // curve or loop style, unlike NGUI's UITweener, whose default curve eases in and out.
        mFactor = duration > 0f ? Mathf.Clamp01(mFactor + Time.unscaledDeltaTime / duration) : 1f;
        OnUpdate(mFactor);
        if (mFactor < 1f) return;
        enabled = false;
        EventDelegate.Execute(onFinished);
    }

    public void AddOnFinished(EventDelegate.Callback del) => EventDelegate.Add(onFinished, del);

    protected abstract void OnUpdate(float factor);

    // Starts (or restarts) the object's tween of type T; the caller then sets from and to.
    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        comp.duration = duration;
        comp.mFactor = 0f;
        comp.enabled = true;
        return comp;
    }

    // A tween of no duration jumps to its end at once.
    protected void FinishIfInstant()
    {
        if (duration > 0f) return;
        OnUpdate(1f);
        enabled = false;
    }
}

public class TweenAlpha : UITweener
{
    UIRect mRect;

    public float from = 1f;
    public float to = 1f;

    UIRect rect => mRect != null ? mRect : (mRect = GetComponent<UIRect>() ?? GetComponentInChildren<UIRect>());

    public float value
    {
        get => rect != null ? rect.alpha : 1f;
        set { if (rect != null) rect.alpha = value; }
    }

    protected override void OnUpdate(float factor) => value = Mathf.Lerp(from, to, factor);

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        comp.FinishIfInstant();
        return comp;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor) => transform.localPosition = from * (1f - factor) + to * factor;

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.from = go.transform.localPosition;
        comp.to = pos;
        comp.FinishIfInstant();
        return comp;
    }
}

public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor) => transform.localRotation = Quaternion.Euler(
        Mathf.Lerp(from.x, to.x, factor), Mathf.Lerp(from.y, to.y, factor), Mathf.Lerp(from.z, to.z, factor));

    public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
    {
        TweenRotation comp = Begin<TweenRotation>(go, duration);
        comp.from = go.transform.localRotation.eulerAngles;
        comp.to = rot.eulerAngles;
        comp.FinishIfInstant();
        return comp;
    }
}
