/// <summary>
/// The guild of a player; its members come with the jobs that use them.
/// </summary>
public sealed class GuildInfo
{
    public long gid;

    public string GuildID
    {
        get { return gid.ToString(); }
    }

    public string Name;
    public string ShortCode;
    /// <summary>The sprite of the guild's badge beside its members' names.</summary>
    public string GuildRankIcon;
}
