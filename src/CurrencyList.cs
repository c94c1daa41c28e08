/// <summary>
/// A table of the game data, kept in Current; its other members come with the jobs that use them.
/// </summary>
public sealed class CurrencyList
{
    public static CurrencyList Current;

    /// <summary>The version of this table, sent back when asking for newer data.</summary>
    public string eeu;

    /// <summary>The troop kinds, by type, each by level from level 0 on.</summary>
    public GridCell[][] eev;

    /// <summary>A troop kind at a level; null past the table.</summary>
    public GridCell eex(int type, int level)
    {
        return eev != null && type >= 0 && type < eev.Length && level >= 0 && level < eev[type].Length ? eev[type][level] : null;
    }
}
