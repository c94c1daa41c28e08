using Mineria.GUI;
using UnityEngine;

/// <summary>
/// Makes the badges of a grid of boost items (ItemBadge), each sending its taps to the handler given.
/// The style and whether the grid is shown for a lord leave a badge as the prefab gives it.
/// </summary>
public sealed class PropertyDisplayFactory : IVirtualizedItemFactory2
{
    private Callback<ItemBadge> clicked;

    public PropertyDisplayFactory(ItemBadgeStyle.Kind style, bool forLord, Callback<ItemBadge> clicked)
    {
        this.clicked = clicked;
    }

    public IVirtualizedListItem2 Create(GameObject container)
    {
        ItemBadge badge = new ItemBadge(container);
        badge.UIObject.GetEventListener().onClick = sender => clicked(badge);
        return badge;
    }
}
