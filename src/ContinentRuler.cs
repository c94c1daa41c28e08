/// <summary>
/// Who rules a continent: the king, the king's guild and faction, and the faction of the capital.
/// </summary>
public sealed class ContinentRuler
{
    [Column("A")]
    public string KingName;
    [Column("B")]
    public GuildInfo Guild;
    [Column("C")]
    public int Faction = -1;
    [Column("D")]
    public int CapitalFaction = -1;

    /// <summary>Where the ruler's seat stands, in map cells; null while nobody occupies the continent.</summary>
    public Mineria.Data.PointF OccupationInfo;
}
