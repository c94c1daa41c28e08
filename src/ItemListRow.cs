using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A list cell whose display its owner's updater draws, each time its data is set.
/// </summary>
public sealed class ItemListRow : ListRow
{
    private readonly Callback<ItemListRow> updater;

    public ItemListRow(GameObject container, Callback<ItemListRow> updater) : base("List/Item", container)
    {
        this.updater = updater;
    }

    protected override void Show(object value)
    {
        updater(this);
    }
}
