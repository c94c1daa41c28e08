using Mineria.Data;
using UnityEngine;

/// <summary>
/// A timer over a building: its bar counts the work down, its label shows the time left.
/// </summary>
public sealed class ProgressWidget : DisposableObject
{
    GameObject widget;

    public ProgressWidget(string prefab, Transform container)
    {
        widget = PrefabUtils.LoadInstance(prefab);
        widget.transform.parent = container;
    }

    public GameObject GetWidget()
    {
        return widget;
    }

    public void SetTimeLeft(string timeLeft)
    {
        widget.GetChild<UILabel>("Time").text = timeLeft;
    }

    public UISmoothSlider GetBar()
    {
        GameObject bar = widget.GetChild("Bar");
        return bar.GetComponent<UISmoothSlider>() ?? bar.AddComponent<UISmoothSlider>();
    }

    protected override void _DisposeInternal()
    {
        PrefabUtils.ReleaseObject(ref widget);
    }
}
