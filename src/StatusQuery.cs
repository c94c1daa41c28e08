/// <summary>
/// Binds StatusRequest to Item2 under 270, with automatic retry enabled.
/// </summary>
public sealed class StatusQuery : CommandBase<StatusRequest, Item2>
{
    public StatusQuery()
        : base(270, MessageFactory.LookupString(1648951652))
    {
        SetAutoRetry(true);
    }
}
