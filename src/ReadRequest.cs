using Mineria.Network;

/// <summary>
/// The request of the continent read commands.
/// </summary>
public sealed class ReadRequest : BaseRequest
{
    /// <summary>The continent and the block (of 32 by 32 cells) to read.</summary>
    [Column("A")]
    public string ContinentID;
    [Column("B")]
    public int BlockX;
    [Column("C")]
    public int BlockY;
}
