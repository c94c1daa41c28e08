using Mineria.GUI;
using UnityEngine;

/// <summary>
/// One button of a building's action menu: shown while its action is available; a click runs it.
/// </summary>
public abstract class ActionControlBase : UIControl
{
    readonly DialogContext context;

    protected ActionControlBase(string prefab, GameObject parent, DialogContext context) : base(prefab, parent)
    {
        this.context = context;
        UIObject.GetEventListener().onClick = sender =>
        {
            if (__n7140236648578439ca8302fe())
                __n089e137d8473cf24c73e4bb5();
        };
        Refresh();
    }

    protected DialogContext DialogManager { get { return context; } }

    protected Building oxn() { return context.Building; }

    protected SlotInfo gzy() { return context.City; }

    public void Refresh()
    {
        UIObject.SetActive(__n7140236648578439ca8302fe());
    }

    protected virtual bool __n7140236648578439ca8302fe() { return true; }

    protected abstract void __n089e137d8473cf24c73e4bb5();
}
