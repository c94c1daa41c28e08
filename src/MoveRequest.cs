using Mineria.Network;

/// <summary>
/// The request of the account commands: login, new account, tutorial, account link.
/// </summary>
public sealed class MoveRequest : BaseRequest
{
    [Column("A")]
    public string mpd;

    [Column("B")]
    public string mpf;

    [Column("C")]
    public string mpg;

    [Column("D")]
    public int mpl;

    [Column("E")]
    public int mpm;

    [Column("F")]
    public string mpq;

    [Column("G")]
    public string mpr;

    [Column("H")]
    public long UserId;

    [Column("I")]
    public string Address;

    [Column("J")]
    public string Password;

    [Column("K")]
    public DeviceInfo mpo;

    [Column("L")]
    public DeviceInfo Device;
}
