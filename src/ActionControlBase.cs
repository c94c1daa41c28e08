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
            if (IsAvailable())
                Execute();
        };
        Refresh();
    }

    protected DialogContext Menu { get { return context; } }

    protected Building GetBuilding() { return context.Building; }

    protected SlotInfo GetCity() { return context.City; }

    public void Refresh()
    {
        UIObject.SetActive(IsAvailable());
    }

    protected virtual bool IsAvailable() { return true; }

    protected abstract void Execute();
}
