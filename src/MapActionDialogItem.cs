using Mineria.GUI;
using ServiceHub.Model.Journey;
using UnityEngine;

/// <summary>
/// One action of a map action dialog on the dialog's target: shown while it is available; a click runs it.
/// </summary>
public abstract class MapActionDialogItem : UIControl
{
    private readonly MapActionDialog rootDialog;

    protected MapActionDialogItem(string prefab, GameObject parent, MapActionDialog rootDialog) : base(prefab, parent)
    {
        this.rootDialog = rootDialog;
        UIObject.GetEventListener().onClick = sender => ApplyItem();
    }

    protected MapActionDialog RootDialog
    {
        get { return rootDialog; }
    }

    protected MapEntity GetTarget()
    {
        return rootDialog.Target;
    }

    public void Refresh()
    {
        UIObject.SetActive(_IsAvailable());
    }

    protected abstract bool _IsAvailable();

    protected abstract void ApplyItem();
}
