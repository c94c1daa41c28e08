/*
 * Response carrying one server DateTime read from column A.
 */
using System;
using Mineria.Network;

public sealed class ServerTimeResponse : BaseResponse
{
    [Column("A")]
    public DateTime ServerTime;
}
