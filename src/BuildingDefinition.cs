/// <summary>
/// A building kind at one level; its other members come with the jobs that use them.
/// </summary>
public sealed class BuildingDefinition
{
    public string Name;
    public bool IsDefense;
    public float DefenseHonor;
    public int Kind;
    public long TypeId;
    /// <summary>1 produces a resource, 2 trains troops.</summary>
    public int Category;
    public int Group;
    /// <summary>Resource made an hour, and the most it holds before a harvest.</summary>
    public long Output;
    public long Capacity;
    public long EnergyPoint;
    /// <summary>The room one troop of this kind takes.</summary>
    public long UnitSpace = 1;
    /// <summary>The price of reaching this level.</summary>
    public Cost Cost = new Cost();
    public ArmyUnitData Model = new ArmyUnitData();
    /// <summary>The target kind it is: bit 2, a building.</summary>
    public int TargetType = 2;
    /// <summary>How the city view shows it: its scale and its prefab, sound and weapon animation.</summary>
    public float ViewScale = 1f;
    public BuildingDisplay Display = new BuildingDisplay();
    public string Description;
    /// <summary>The experience the level gives; at a city hall level, the buildings a city may hold.</summary>
    public long Experience;
    public BuildingLimit[] Limits = new BuildingLimit[0];
}
