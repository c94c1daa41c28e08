/*
 * Request carrying a single Confirmed flag, tagged as column A.
 */
using Mineria.Network;

public sealed class WorldDataRequest : BaseRequest
{
    [Column("A")]
    public bool Confirmed;
}
