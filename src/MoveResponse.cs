using System;
using Mineria.Network;

/// <summary>
/// The reply of the account commands.
/// </summary>
public sealed class MoveResponse : BaseResponse
{
    [Column("A")]
    public string DeviceKey;

    [Column("B")]
    public DateTime CooldownTime;

    /// <summary>The player's state, armies and other data (ddm) for a login.</summary>
    [Column("C")]
    public PlayerState Player;

    [Column("D")]
    public ServiceHub.Model.Army[] Armies;

    [Column("E")]
    public LoginExtras ddm;

    /// <summary>The players of the bound address.</summary>
    [Column("F")]
    public PlayerState[] Accounts;
}
