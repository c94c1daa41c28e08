/// <summary>
/// A row of an event's Milestone table; the client reads none of its columns.
/// </summary>
public sealed class EventMilestone
{
}
