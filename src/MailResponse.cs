/// <summary>
/// The reply of the mail command: the message sent.
/// </summary>
public sealed class MailResponse : BaseResponse
{
    public MessageEntry Message;
}
