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

    /// <summary>
    /// A troop kind at a level; null past the table. The row takes its level, and its battle figures
    /// as a battle fields them (they do not come with the game data).
    /// </summary>
    public GridCell GetTroop(int type, int level)
    {
        GridCell cell = eev != null && type >= 0 && type < eev.Length && level >= 0 && level < eev[type].Length ? eev[type][level] : null;
        if (cell != null && cell.Stats == null)
        {
            cell.Level = level;
            cell.Stats = BattleContext.Figures(level);
        }
        return cell;
    }

    /// <summary>The highest level of a troop type.</summary>
    public int GetMaxLevel(int type)
    {
        return eev[type].Length - 1;
    }
}
