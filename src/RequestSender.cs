/// <summary>
/// Fetches the standings: the best players and guilds, and the player's and guild's neighbours.
/// </summary>
public sealed class RequestSender : CommandBase<BaseRequest, ListsResponse>
{
    public RequestSender() : base(1303, "RequestSender")
    {
    }
}
