using Mineria.Network;

/// <summary>
/// The request of the guild, ranking and donation commands.
/// </summary>
public sealed class AlphaRecord : BaseRequest
{
    [Column("A")]
    public string Key;

    [Column("B")]
    public string Ranking;

    [Column("C")]
    public int Type;

    [Column("D")]
    public int[] Ids;

    [Column("E")]
    public long gid;

    [Column("F")]
    public long lordId;

    [Column("G")]
    public int gRank;

    public void SetRanking(string ranking)
    {
        Ranking = ranking;
    }
}
