/// <summary>
/// A table of the game data, kept in Current; its other members come with the jobs that use them.
/// </summary>
public sealed class SeasonPass
{
    public static SeasonPass Current;

    /// <summary>The version of this table, sent back when asking for newer data.</summary>
    public string fgd;

    /// <summary>The map objects, by type and then tier.</summary>
    [Column("B")]
    public MapObjectData[][] ObjectTable;

    /// <summary>The map object of a terrain tile value.</summary>
    public MapObjectData GetObjectForTile(byte tile)
    {
        foreach (MapObjectData[] tiers in ObjectTable)
            foreach (MapObjectData data in tiers)
                if (data.terrainKind == tile)
                    return data;
        return null;
    }
}
