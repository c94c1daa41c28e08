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
    [Column("E")]
    public string lord;
    [Column("F")]
    public int GuildRank;
}
