using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A standings row of guilds (GuildListItem entries).
/// </summary>
public sealed class ItemRow : StandingsRow
{
    public ItemRow(UIWidget widget, string title, string icon, ActivityListPanel owner) : base(widget, title, icon, owner)
    {
    }

    /// <summary>
    /// Each new entry, when tapped, makes itself the owner's selected item.
    /// </summary>
    protected override IVirtualizedListItem NewEntry(GameObject list)
    {
        GuildListItem entry = new GuildListItem(list);
        UIEventListener.Get(entry.UIObject).onClick = go => owner.SetItem(entry);
        return entry;
    }
}
