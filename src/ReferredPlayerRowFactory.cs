using Mineria.GUI;
using UnityEngine;

/// <summary>
/// Makes the rows of the referred players' list, each tap going to the handler given.
/// </summary>
public sealed class ReferredPlayerRowFactory : IVirtualizedItemFactory
{
    private readonly Callback<ListItemEvent> _onSelected;

    public ReferredPlayerRowFactory(Callback<ListItemEvent> onSelected)
    {
        _onSelected = onSelected;
    }

    public IVirtualizedListItem Create(GameObject container)
    {
        return new ListItemEvent(container, _onSelected);
    }
}
