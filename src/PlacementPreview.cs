using Mineria.Data;
using UnityEngine;

/// <summary>
/// The confirm and cancel buttons over a building being placed; either calls back with whether
/// the placing was cancelled.
/// </summary>
public sealed class PlacementPreview : DisposableObject
{
    public delegate void AnswerHandler(bool cancel);

    GameObject preview;
    AnswerHandler callback;

    public PlacementPreview(Transform container)
    {
        preview = PrefabUtils.LoadInstance("PlacementPreview");
        preview.transform.parent = container;
        UIEventListener.Get(preview.GetChild("Confirm")).onClick = sender => Answer(false);
        UIEventListener.Get(preview.GetChild("Cancel")).onClick = sender => Answer(true);
    }

    public GameObject GetPreview()
    {
        return preview;
    }

    public void SetAnswerHandler(AnswerHandler callback)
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
