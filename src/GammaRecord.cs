using Mineria.Network;

/// <summary>
/// The request of the city, map cell and inventory commands: a place on a continent.
/// </summary>
public sealed class GammaRecord : BaseRequest
{
    [Column("A")]
    public string ContinentCode;

    [Column("B")]
    public int cen;

    [Column("C")]
    public int ceo;

    [Column("D")]
    public int ContinentId;

    [Column("E")]
    public int StageId;

    [Column("F")]
    public int X;

    [Column("G")]
    public int Y;

    [Column("H")]
    public long Lord;

    [Column("I")]
    public int Amount;
}
