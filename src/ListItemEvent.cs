using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A row of the referred players' list: the player's name; a tap goes to the handler given.
/// </summary>
public sealed class ListItemEvent : ListRow
{
    public ListItemEvent(GameObject container, Callback<ListItemEvent> onSelected) : base("List/ReferralItem", container)
    {
        UIEventListener.Get(UIObject).onClick = go => onSelected(this);
    }

    protected override void Show(object value)
    {
        PlayerState player = value as PlayerState;
        UIObject.GetChild<UILabel>("Name").text = player == null ? "" : player.Name;
    }
}
