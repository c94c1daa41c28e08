/// <summary>
/// Joins or leaves an event's group.
/// </summary>
public sealed class EventsCommand : CommandBase<EventsRequest, EventsResponse>
{
    public EventsCommand() : base(1300, "EventsCommand")
    {
    }
}
