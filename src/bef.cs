using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A list cell whose display its owner's updater draws, each time its data is set.
/// </summary>
public sealed class bef : UIControl, IVirtualizedListItem2
{
    private readonly Callback<bef> updater;
    private object data;

    public bef(GameObject container, Callback<bef> updater) : base("List/Item", container)
    {
        this.updater = updater;
    }

    public UIWidget Item
    {
        get { return UIObject.GetComponent<UIWidget>(); }
    }

    public object Data
    {
        get { return data; }
        set
        {
            data = value;
            updater(this);
        }
    }
}
