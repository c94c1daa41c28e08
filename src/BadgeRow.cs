using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A standings row of players (ListItemContext entries).
/// </summary>
public sealed class BadgeRow : StandingsRow
{
    public BadgeRow(UIWidget widget, string title, string icon, ActivityListPanel owner) : base(widget, title, icon, owner)
    {
    }

    protected override IVirtualizedListItem NewEntry(GameObject list)
    {
        return new ListItemContext(list, owner.SetItem);
    }
}
