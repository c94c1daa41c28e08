/// <summary>
/// A building on the battle field: its health and the resources it carries for the attacker to take.
/// </summary>
public sealed class BuildingInfo
{
    public int MaxHealth;
    public ResourceLoot ResourceCarry;

    public int Hash
    {
        get { return ResourceCarry == null ? MaxHealth : DimensionHelper.Combine(new object[] { MaxHealth, ResourceCarry.Crystal, ResourceCarry.Mithril, ResourceCarry.Gold }); }
    }
}
