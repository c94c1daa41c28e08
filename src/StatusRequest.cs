using Mineria.Network;

/// <summary>
/// The request of the building status query.
/// </summary>
public sealed class StatusRequest : BaseRequest
{
    [Column("A")]
    public long BuildingId;

    [Column("B")]
    public int CurrentLevel;
}
