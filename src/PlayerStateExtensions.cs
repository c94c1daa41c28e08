/// <summary>
/// Sets the troops a player keeps for a training-station tier.
/// </summary>
public static class PlayerStateExtensions
{
    /// <summary>Keeps the troops saved at a training-station tier.</summary>
    public static void SetTierTroops(this PlayerState player, int tier, ServiceHub.Model.Troop[] troops)
    {
        player.TierTroops[tier] = troops;
    }
}
