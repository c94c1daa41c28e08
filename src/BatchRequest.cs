using Mineria.Network;

/// <summary>
/// A command that sends the actions RequestBatcher queued for it in one request.
/// </summary>
public abstract class BatchRequest : CommandBase<BatchPayload, BaseResponse>
{
    protected BatchRequest(int id, string name) : base(id, name)
    {
    }
}
