using Mineria.Data;
using UnityEngine;

/// <summary>
/// The health bar over a building or unit, as wide as its footprint (size), in the look its prefab
/// gives; GetSlider gives its slider, and a unit's bar also shows a count.
/// </summary>
public sealed class HealthBar : DisposableObject
{
    GameObject bar;
    int size;

    public HealthBar(GameObject view, int size) : this(view, "HealthBar", size)
    {
    }

    public HealthBar(GameObject view, string prefab, int size)
    {
        this.size = size;
        bar = PrefabUtils.AddPrefabChild(prefab, view);
        bar.transform.localScale = Vector3.one * size;
    }

    public UISmoothSlider GetSlider()
    {
        return bar.GetComponent<UISmoothSlider>() ?? bar.AddComponent<UISmoothSlider>();
    }

    public int GetSize()
    {
        return size;
    }

    public GameObject GetView()
    {
        return bar;
    }

    public void SetText(string text)
    {
        bar.GetChild<UILabel>("Label").text = text;
    }

    public void SetColor(Color color)
    {
        bar.GetChild<UILabel>("Label").color = color;
    }

    protected override void _DisposeInternal()
    {
        PrefabUtils.ReleaseObject(ref bar);
    }
}
