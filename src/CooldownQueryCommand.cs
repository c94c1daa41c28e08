/// <summary>
/// Asks when the account was last linked, for the link cooldown.
/// </summary>
public sealed class CooldownQueryCommand : CommandBase<MoveRequest, MoveResponse>
{
    public CooldownQueryCommand() : base(160, "CooldownQueryCommand")
    {
    }
}
