/// <summary>
/// Opens the session: the client's build and cached table versions go up, the account and the
/// continents come back. Not resent, so that a failed session shows the splash message.
/// </summary>
public sealed class SessionCommand : CommandBase<BulkDataRequest, SessionResponse>
{
    public SessionCommand() : base(100, "ya")
    {
        SetAutoRetry(false);
    }
}
