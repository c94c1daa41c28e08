using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A row of an event's reward list: the reward's name and the points that earn it.
/// </summary>
public sealed class EventRewardRow : VirtualizedListItemBase
{
    public EventRewardRow(GameObject parent) : base("List/EventRewardItem", parent)
    {
    }

    protected override void _UpdateItem()
    {
        EventReward reward = (EventReward)Data;
        UIObject.GetChild<UILabel>("Name").text = Localization.Get(reward.Name);
        UIObject.GetChild<UILabel>("Score").text = reward.Score.ToString();
    }

    protected override void _UpdateButton()
    {
    }
}
