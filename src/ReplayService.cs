/// <summary>
/// Asks for a battle report's replay by the report's id (Name): the battle as ArmyListResponse's first
/// entry.
/// </summary>
public sealed class ReplayService : Mineria.Network.CommandBase<UpdateRequest, ArmyListResponse>
{
    public ReplayService() : base(1310, "ReplayService")
    {
    }
}
