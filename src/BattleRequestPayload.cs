using Mineria.Network;

/// <summary>
/// The request of the march, battle and task commands: where to, with what.
/// </summary>
public sealed class BattleRequestPayload : BaseRequest
{
    [Column("A")]
    public string lao;

    [Column("B")]
    public int laj;

    [Column("C")]
    public int lak;

    [Column("D")]
    public string lan;

    [Column("E")]
    public string lam;

    [Column("F")]
    public int lap;

    /// <summary>The troops saved at training-station tier lap.</summary>
    public ServiceHub.Model.Troop[] lal;

    /// <summary>The hero that leads the march, if any.</summary>
    public ServiceHub.Model.Troop lar;

    [Column("G")]
    public int laq;

    [Column("H")]
    public int ChannelId;

    [Column("I")]
    public int PlayerX;

    [Column("J")]
    public int PlayerY;

    [Column("K")]
    public long ArmyId;
}
