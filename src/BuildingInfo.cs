/// <summary>
/// A building on the battle field: its health and the resources it carries for the attacker to take.
/// </summary>
public sealed class BuildingInfo
{
    public int MaxHealth;
    public ResourceLoot ResourceCarry;
    /// <summary>What a battle took from the building: health and resources.</summary>
    public float HealthDamage;
    public ResourceLoot ResourceLoss;

    public int Hash
    {
        get { return ResourceCarry == null ? MaxHealth : DimensionHelper.Combine(new object[] { MaxHealth, ResourceCarry.Crystal, ResourceCarry.Mithril, ResourceCarry.Gold }); }
    }
}
