/// <summary>
/// A table of the game data, kept in Current, with the continents' coming maintenances; its other members
/// come with the jobs that use them.
/// </summary>
public sealed class GiftTable
{
    public static GiftTable Current;

    /// <summary>The version of this table, sent back when asking for newer data.</summary>
    [Column("A")]
    public string Version;

    [Column("B")]
    public MaintenanceInfo[] Maintenances;

    /// <summary>
    /// The coming maintenance of the continent of that code, or null.
    /// </summary>
    public static MaintenanceInfo FindMaintenance(string continent)
    {
        return Current == null ? null : System.Array.Find(Current.Maintenances, maintenance => maintenance.Continent == continent);
    }
}
