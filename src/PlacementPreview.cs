using Mineria.Data;
using UnityEngine;

/// <summary>
/// The confirm and cancel buttons over a building being placed; either calls back with whether
/// the placing was cancelled.
/// </summary>
public sealed class PlacementPreview : DisposableObject
{
    public delegate void bfa(bool cancel);

    GameObject preview;
    bfa callback;

    public PlacementPreview(Transform container)
    {
        preview = PrefabUtils.LoadInstance("PlacementPreview");
        preview.transform.parent = container;
        UIEventListener.Get(preview.GetChild("Confirm")).onClick = sender => Answer(false);
        UIEventListener.Get(preview.GetChild("Cancel")).onClick = sender => Answer(true);
    }

    public GameObject lwg()
    {
        return preview;
    }

    public void lwg(bfa callback)
    {
        this.callback = callback;
    }

    void Answer(bool cancel)
    {
        if (callback != null)
            callback(cancel);
    }

    protected override void _DisposeInternal()
    {
        PrefabUtils.ReleaseObject(ref preview);
    }
}
