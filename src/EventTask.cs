/// <summary>
/// A row of an event's Task table; the client reads none of its columns.
/// </summary>
public sealed class EventTask
{
}
