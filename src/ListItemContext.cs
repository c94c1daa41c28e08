using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A row of a list of players: shows the player's name, and a tap on it goes to the handler given.
/// </summary>
public sealed class ListItemContext : UIControl, IVirtualizedListItem
{
    public delegate void ItemSelectHandler(ListItemContext item);

    private object data;

    public ListItemContext(GameObject container, ItemSelectHandler onSelected) : base("List/PlayerItem", container)
    {
        UIEventListener.Get(UIObject).onClick = go => onSelected(this);
    }

    public UIWidget Item
    {
        get { return UIObject.GetComponent<UIWidget>(); }
    }

    public object Data
    {
        get { return data; }
        set
        {
            data = value;
            PlayerState player = value as PlayerState;
            UIObject.GetChild<UILabel>("Name").text = player == null ? "" : player.Name;
        }
    }

    public int Index { get; set; }

    public int Total { get; set; }
}
