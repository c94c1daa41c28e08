/// <summary>
/// A reward of a kingdom (ClientVersion.Rewards); the client reads none of its columns.
/// </summary>
public sealed class RewardEntry
{
}
