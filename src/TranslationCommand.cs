/// <summary>
/// Translates a message; the reply's Message holds its text in the language asked for.
/// </summary>
public sealed class TranslationCommand : CommandBase<TranslationRequest, MailResponse>
{
    public TranslationCommand() : base(963, nameof(TranslationCommand))
    {
    }
}
