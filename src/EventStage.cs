/// <summary>
/// A row of an event's Stage table; the client reads none of its columns.
/// </summary>
public sealed class EventStage
{
}
