/// <summary>
/// Pairs MessageRequest with MailResponse, passing the number and name to CommandBase as they
/// stand.
/// </summary>
public sealed class MessageCommand : CommandBase<MessageRequest, MailResponse>
{
    public MessageCommand() : base(962, nameof(MessageCommand))
    {
    }
}
