using Mineria.GUI;
using UnityEngine;

/// <summary>
/// Makes the rows of an event's reward list.
/// </summary>
public sealed class ListItemFactory7 : IVirtualizedItemFactory2
{
    public IVirtualizedListItem2 Create(GameObject container)
    {
        return new EventRewardRow(container);
    }
}
