using Mineria.Network;

/// <summary>
/// The reply of the building status query: retval 0 is success.
/// </summary>
public sealed class Item2 : BaseResponse
{
    [Column("A")]
    public int retval;
    /// <summary>The player's item counts after the reply.</summary>
    [Column("B")]
    public ServiceHub.Model.Item[] amount;
}
