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
    /// <summary>The level of this row, its grade (which caps the level) and the bonuses on its figures, 0.25 for 25%.</summary>
    public int Level;
    public int Grade;
    public float AttackBonus;
    public float HealthBonus;
    public float DefenseBonus;
    /// <summary>The kind's definition; its Category marks the kinds compared with each other (7 or 21).</summary>
    public BuildingDefinition Info = new BuildingDefinition();
}
