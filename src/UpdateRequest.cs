/*
 * A request message with five fields, each mapped to a single-letter column key by its attribute.
 */
using Mineria.Network;

public sealed class UpdateRequest : BaseRequest
{
    [Column("A")]
    public string Name;

    [Column("B")]
    public bool Enabled;

    [Column("C")]
    public int Count;

    [Column("D")]
    public int Level;

    [Column("E")]
    public byte Kind;
}
