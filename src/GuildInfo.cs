/// <summary>
/// The guild of a player; its members come with the jobs that use them.
/// </summary>
public sealed class GuildInfo
{
}
