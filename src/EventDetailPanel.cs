using UnityEngine;

/// <summary>
/// The detail of one event in the events list: the event's waiting list panel, its points bar at the
/// player's points.
/// </summary>
public sealed class EventDetailPanel : WaitingListPanel
{
    public EventDetailPanel(GameObject parent, TimedEventInfo timedEvent, long points)
        : base("EventDetailPanel", parent, new PanelBase(), parent.GetComponent<UIScrollView>(), timedEvent, points)
    {
    }

    public void Update(long points)
    {
        SetSliderValue(points);
    }
}
