/// <summary>
/// A row of an event's Reward table; the client reads none of its columns.
/// </summary>
public sealed class EventReward
{
}
