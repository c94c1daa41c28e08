using Mineria.GUI;
using UnityEngine;

/// <summary>
/// Makes the rows of an item list, one BagItemRow each.
/// </summary>
public sealed class ListItemFactory3 : IVirtualizedItemFactory
{
    public IVirtualizedListItem Create(GameObject container)
    {
        return new BagItemRow(container);
    }
}
