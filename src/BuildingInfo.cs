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
    /// <summary>Flags: 2 and 4 sort the buildings a report lists, 8 gives a gate its own look; nah is what it lost.</summary>
    public int Property;
    public long nah;

    public int Hash
    {
        get { return ResourceCarry == null ? MaxHealth : DimensionHelper.Combine(new object[] { MaxHealth, ResourceCarry.Crystal, ResourceCarry.Mithril, ResourceCarry.Gold }); }
    }
}
