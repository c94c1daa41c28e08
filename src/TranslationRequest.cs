/// <summary>
/// Asks for a message (by its id) in a language.
/// </summary>
public sealed class TranslationRequest : BaseRequest
{
    public MessageEntry message;
}
