using Mineria.GUI;
using UnityEngine;

/// <summary>
/// Makes the rows of a list of players, each passing taps to the handler given.
/// </summary>
public sealed class ItemFactory : IVirtualizedItemFactory
{
    private readonly ListItemContext.ItemSelectHandler onSelected;

    public ItemFactory(ListItemContext.ItemSelectHandler onSelected)
    {
        this.onSelected = onSelected;
    }

    public IVirtualizedListItem Create(GameObject container)
    {
        return new ListItemContext(container, onSelected);
    }
}
