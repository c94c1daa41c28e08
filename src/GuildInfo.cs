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
    public System.Collections.Generic.List<ListEntry> Members = new System.Collections.Generic.List<ListEntry>();
    public bool IsGuildFrozen;
    /// <summary>By rank (0 to 5), the bits of what members of that rank may do.</summary>
    public int[] RankPermissions = new int[0];
    /// <summary>The sprite of the guild's badge beside its members' names.</summary>
    public string GuildRankIcon;
    /// <summary>The guild's coat of arms, packed (CoatOfArms.Pack).</summary>
    public int CoA;
}
