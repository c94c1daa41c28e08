using Mineria.Network;

/// <summary>
/// The request of the guild, ranking and donation commands.
/// </summary>
public sealed class AlphaRecord : BaseRequest
{
    [Column("A")]
    public string kiy;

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

    public void kjc(string ranking)
    {
        Ranking = ranking;
    }
}
