/*
 * Makes a ListEntryControl for each item object and gives every one the selectable flag and the
 * selection callback passed at construction.
 */
using System;
using Mineria.Data;
using Mineria.GUI;


public sealed class ListItemFactory6 : IVirtualizedItemFactory
{
    private bool m_isSelectable;
    private Action<ListEntry> m_onSelected;

    public ListItemFactory6(bool isSelectable, Action<ListEntry> onSelected)
    {
        m_isSelectable = isSelectable;
        m_onSelected = onSelected;
    }

    public IVirtualizedListItem Create(UnityEngine.GameObject itemObject)
    {
        return new ListEntryControl(itemObject, m_isSelectable, m_onSelected);
    }
}
