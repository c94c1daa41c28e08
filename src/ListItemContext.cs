using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A row of a list of players: shows the player's name, and a tap on it goes to the handler given.
/// </summary>
public sealed class ListItemContext : ListRow
{
    public delegate void ItemSelectHandler(ListItemContext item);

    public ListItemContext(GameObject container, ItemSelectHandler onSelected) : base("List/PlayerItem", container)
    {
        UIEventListener.Get(UIObject).onClick = go => onSelected(this);
    }

    protected override void Show(object value)
    {
        PlayerState player = value as PlayerState;
        UIObject.GetChild<UILabel>("Name").text = player == null ? "" : player.Name;
    }
}
