/*
 * Moves a slider's value in a straight line from a start value to Target, arriving at TargetTime.
 * Setting Value jumps there and restarts the clock; Update then, every frame, blends by the share
 * of time passed since that moment.
 */
using System;
using UnityEngine;

/// <summary>
/// A slider whose value runs smoothly to Target, arriving at TargetTime.
/// </summary>
public class UISmoothSlider : MonoBehaviour
{
    float value, from;
    DateTime since = DateTime.UtcNow;
    public float Target;
    public DateTime TargetTime = DateTime.UtcNow;

    public UISlider Slider { get { return GetComponent<UISlider>() ?? gameObject.AddComponent<UISlider>(); } }

    public float Value
    {
        get { return value; }
        set
        {
            // Setting from and Target too keeps Update from pulling the value away again.
            this.value = from = Target = value;
            since = DateTime.UtcNow;
            Slider.value = value;
        }
    }

    /// <summary>Runs from start to end over the seconds.</summary>
    public void EnableCountdown(float start, float end, float seconds)
    {
        Value = start;
        Target = end;
        TargetTime = since.AddSeconds(seconds);
    }

    void Update()
    {
        double total = (TargetTime - since).TotalSeconds;
        double done = (DateTime.UtcNow - since).TotalSeconds;
        // From 0 to Target 10 over 4 seconds, 1 second in gives 2.5; a zero or past interval snaps
        // to Target.
        value = total <= 0 || done >= total ? Target : from + (Target - from) * (float)(done / total);
        Slider.value = value;
    }
}
