/// <summary>
/// The player's standing in one event: its points and the stage reached.
/// </summary>
public sealed class StatEntry
{
    [Column("A")]
    public string hpq;
    [Column("B")]
    public int Stage;
    [Column("C")]
    public long RankingUploadCost;
}
