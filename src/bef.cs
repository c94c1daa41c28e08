using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A list cell whose display its owner's updater draws, each time its data is set.
/// </summary>
public sealed class bef : ListRow
{
    private readonly Callback<bef> updater;

    public bef(GameObject container, Callback<bef> updater) : base("List/Item", container)
    {
        this.updater = updater;
    }

    protected override void Show(object value)
    {
        updater(this);
    }
}
