using Mineria.Data;
using UnityEngine;

/// <summary>
/// The health bar over a building, as wide as the building's footprint; pmp gives its slider.
/// </summary>
public sealed class HealthBar : DisposableObject
{
    GameObject bar;

    public HealthBar(GameObject view, int size)
    {
        bar = PrefabUtils.AddPrefabChild("HealthBar", view);
        bar.transform.localScale = Vector3.one * size;
    }

    public UISmoothSlider pmp()
    {
        return bar.GetComponent<UISmoothSlider>() ?? bar.AddComponent<UISmoothSlider>();
    }

    protected override void _DisposeInternal()
    {
        PrefabUtils.ReleaseObject(ref bar);
    }
}
