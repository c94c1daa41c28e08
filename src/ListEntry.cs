/// <summary>
/// A row of a standings list: a player (lord) or a group of an event (a guild when IsGuildGroup), with its
/// name and score.
/// </summary>
public sealed class ListEntry
{
    [Column("A")]
    public string GroupId;
    [Column("B")]
    public string Name;
    [Column("C")]
    public long StatsValue;
    [Column("D")]
    public bool IsGuildGroup;
    /// <summary>The lord's number (PlayerState.lid).</summary>
    [Column("E")]
    public long lord;
    public ServiceHub.Model.LordInfo Lord;
    [Column("F")]
    public int GuildRank;
}
