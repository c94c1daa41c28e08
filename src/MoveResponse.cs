using System;
using Mineria.Network;

/// <summary>
/// The reply of the account commands.
/// </summary>
public sealed class MoveResponse : BaseResponse
{
    [Column("A")]
    public string ddi;

    [Column("B")]
    public DateTime CooldownTime;
}
