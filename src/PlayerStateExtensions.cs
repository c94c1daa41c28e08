/// <summary>
/// PlayerState.crp for a troop array: an instance overload would make crp(part, null) ambiguous.
/// </summary>
public static class PlayerStateExtensions
{
    /// <summary>Keeps the troops saved at a training-station tier.</summary>
    public static void crp(this PlayerState player, int tier, ServiceHub.Model.Troop[] troops)
    {
        player.TierTroops[tier] = troops;
    }
}
