using Mineria.Network;

/// <summary>
/// The request of the march, battle and task commands: where to, with what.
/// </summary>
public sealed class BattleRequestPayload : BaseRequest
{
    [Column("A")]
    public string ContinentCode;

    [Column("B")]
    public int TargetX;

    [Column("C")]
    public int TargetY;

    [Column("D")]
    public string SourceArmyId;

    [Column("E")]
    public string ArmyName;

    [Column("F")]
    public int BarracksTier;

    /// <summary>The troops saved at training-station tier BarracksTier.</summary>
    public ServiceHub.Model.Troop[] lal;

    /// <summary>The hero that leads the march, if any.</summary>
    public ServiceHub.Model.Troop lar;

    [Column("G")]
    public int MarchType;

    [Column("H")]
    public int ChannelId;

    [Column("I")]
    public int PlayerX;

    [Column("J")]
    public int PlayerY;

    [Column("K")]
    public long ArmyId;
}
