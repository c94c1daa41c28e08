/// <summary>
/// A table of the game data, kept in Current; its other members come with the jobs that use them.
/// </summary>
public sealed class ChestList
{
    public static ChestList Current;

    /// <summary>The version of this table, sent back when asking for newer data.</summary>
    public string ljp;

    /// <summary>The building kinds by type, each by level; level 0 is the unbuilt slot.</summary>
    public BuildingDefinition[][] Buildings = new BuildingDefinition[0][];
    /// <summary>The troop kinds by type, each by level.</summary>
    public BuildingDefinition[][] Troops = new BuildingDefinition[0][];

    public BuildingDefinition GetBuilding(long type, long level) { return Find(Buildings, type, level); }

    public BuildingDefinition GetTroop(long type, long level) { return Find(Troops, type, level); }

    static BuildingDefinition Find(BuildingDefinition[][] table, long type, long level)
    {
        return type >= 0 && type < table.Length && level >= 0 && level < table[type].Length ? table[type][level] : null;
    }
}
