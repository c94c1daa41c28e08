using Mineria.Network;

/// <summary>
/// The request of the build, lord and reward commands.
/// </summary>
public sealed class BuildRequest : BaseRequest
{
    [Column("A")]
    public long UserId;

    [Column("B")]
    public long lordId;

    [Column("C")]
    public long Value;

    public void SetValue(long value)
    {
        Value = value;
    }
}
