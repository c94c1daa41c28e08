/// <summary>
/// The request of the message command: send a message to the player numbered Id, or mark message Id read
/// or (un)starred.
/// </summary>
public sealed class MessageRequest : BaseRequest
{
    public const int SendType = 0, ReadType = 1, StarType = 2;
    public int Type;
    public long Id;
    public string Title;
    public string Text;
    public bool Starred;
}
