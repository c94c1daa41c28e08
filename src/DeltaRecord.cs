using Mineria.Network;

/// <summary>
/// The reply of the city, map cell and inventory commands.
/// </summary>
public sealed class DeltaRecord : BaseResponse
{
    [Column("A")]
    public long Value;

    /// <summary>A continent's regions (the continent data command, 410).</summary>
    [Column("B")]
    public SectionMap Map;
}
