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

    /// <summary>The player's state, armies (ddj) and other data (ddm) for a login.</summary>
    [Column("C")]
    public PlayerState ddc;

    [Column("D")]
    public ServiceHub.Model.Army[] ddj;

    [Column("E")]
    public LoginExtras ddm;

    /// <summary>The players of the bound address.</summary>
    [Column("F")]
    public PlayerState[] dde;
}
