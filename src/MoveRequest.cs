using Mineria.Network;

/// <summary>
/// The request of the account commands: login, new account, tutorial, account link.
/// </summary>
public sealed class MoveRequest : BaseRequest
{
    [Column("A")]
    public string PlayerId;

    [Column("B")]
    public string DeviceId;

    [Column("C")]
    public string Kingdom;

    [Column("D")]
    public int mpl;

    [Column("E")]
    public int mpm;

    [Column("F")]
    public string AdvertisingId;

    [Column("G")]
    public string PushToken;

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
