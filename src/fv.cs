/// <summary>
/// Creates a new account with the chosen continent and faction.
/// </summary>
public sealed class fv : CommandBase<MoveRequest, MoveResponse>
{
    public fv() : base(103, "fv")
    {
    }
}
