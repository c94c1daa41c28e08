/*
 * Creates an ArmyListItem for each UI object it receives, and gives every item the same selection
 * callback supplied at construction.
 */
using System;
using Mineria.GUI;
using UnityEngine;

public sealed class ListItemFactory4 : IVirtualizedItemFactory2
{
    private Action<ArmyListItem> _onSelected;

    public ListItemFactory4(Action<ArmyListItem> onSelected)
    {
        _onSelected = onSelected;
    }

    public IVirtualizedListItem2 Create(GameObject uiObject)
    {
        return new ArmyListItem(uiObject, _onSelected);
    }
}
