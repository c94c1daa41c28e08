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

    public GameObject bwo()
    {
        return widget;
    }

    public void bwo(string timeLeft)
    {
        widget.GetChild<UILabel>("Time").text = timeLeft;
    }

    public UISmoothSlider oiy()
    {
        GameObject bar = widget.GetChild("Bar");
        return bar.GetComponent<UISmoothSlider>() ?? bar.AddComponent<UISmoothSlider>();
    }

    protected override void _DisposeInternal()
    {
        PrefabUtils.ReleaseObject(ref widget);
    }
}
