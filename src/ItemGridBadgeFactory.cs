using Mineria.GUI;
using UnityEngine;

/// <summary>
/// Makes the badges of an item grid (ItemGridBadge), each sending its taps to the handler given. The style and
/// whether the grid is shown for a lord leave a badge as it is: the prefab gives the one look.
/// </summary>
public sealed class ItemGridBadgeFactory : IVirtualizedItemFactory2
{
    private Callback<ItemGridBadge> clicked;

    public ItemGridBadgeFactory(ItemBadgeStyle.Kind style, bool forLord, Callback<ItemGridBadge> clicked)
    {
        this.clicked = clicked;
    }

    public IVirtualizedListItem2 Create(GameObject container)
    {
        return new ItemGridBadge(container, clicked);
    }
}
