using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A row of the referred players' list: the player's name; a tap goes to the handler given.
/// </summary>
public sealed class ListItemEvent : UIControl, IVirtualizedListItem
{
    private object _data;

    public ListItemEvent(GameObject container, Callback<ListItemEvent> onSelected) : base("List/ReferralItem", container)
    {
        UIEventListener.Get(UIObject).onClick = go => onSelected(this);
    }

    public UIWidget Item
    {
        get { return UIObject.GetComponent<UIWidget>(); }
    }

    public object Data
    {
        get { return _data; }
        set
        {
            _data = value;
            PlayerState player = value as PlayerState;
            UIObject.GetChild<UILabel>("Name").text = player == null ? "" : player.Name;
        }
    }

    public int Index { get; set; }

    public int Total { get; set; }
}
