using Mineria.Network;

/// <summary>
/// The reply of the continent read command.
/// </summary>
public sealed class ReadResponse : BaseResponse
{
    /// <summary>The cells of the block read and the armies standing on it.</summary>
    [Column("A")]
    public ServiceHub.Model.MapCell[] MapCells;
    [Column("B")]
    public ServiceHub.Model.Army[] Armies;
}
