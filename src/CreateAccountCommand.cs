/// <summary>
/// Creates a new account with the chosen continent and faction.
/// </summary>
public sealed class CreateAccountCommand : CommandBase<MoveRequest, MoveResponse>
{
    public CreateAccountCommand() : base(103, "fv")
    {
    }
}
