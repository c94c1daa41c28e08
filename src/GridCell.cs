/// <summary>
/// A troop kind at one level: its name, power, the space one unit takes, and its battle data.
/// </summary>
public sealed class GridCell
{
    public string Name;
    public int Power;
    public int UnitSpace = 1;
    public bool IsHero;
    public ArmyUnitData Stats;
    public ArmyView ArmyViewInfo;
    /// <summary>The troop type, and the technology type whose level sets the troop's level.</summary>
    public int TypeId;
    public int ize;
}
