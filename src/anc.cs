using Mineria.GUI;
using UnityEngine;

/// <summary>
/// Makes the badges of an item grid (uk), each sending its taps to the handler given. The style and
/// whether the grid is shown for a lord leave a badge as it is: the prefab gives the one look.
/// </summary>
public sealed class anc : IVirtualizedItemFactory2
{
    private Callback<uk> clicked;

    public anc(rm.rn style, bool forLord, Callback<uk> clicked)
    {
        this.clicked = clicked;
    }

    public IVirtualizedListItem2 Create(GameObject container)
    {
        return new uk(container, clicked);
    }
}
