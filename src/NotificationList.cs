/// <summary>
/// A table of the game data, kept in Current; its other members come with the jobs that use them.
/// </summary>
public sealed class NotificationList
{
    public static NotificationList Current;

    /// <summary>The version of this table, sent back when asking for newer data.</summary>
    public string chq;

    /// <summary>Feature flags of the game data, one a bit.</summary>
    public long Flags;

    /// <summary>Each technology's levels, by technology id, from level 0 on.</summary>
    public Technology[][] Technologies;

    public Technology GetTechnology(int id, int level)
    {
        return Technologies[id][level];
    }

    /// <summary>The research building's trees, each rows of technology ids (negative: a connector or nothing), and its badges (null: the three trees).</summary>
    public int[][] PrimaryTechTree;
    public int[][] SecondaryTechTree;
    public int[][] EliteTechTree;
    public bool EnableEliteUnit;
    public ItemInfo[] Layout;

    public bool IsTechAvailable(int id)
    {
        return GetMaxLevel(id) > 0;
    }

    /// <summary>The highest level of a technology; 0 for one the table lacks.</summary>
    public int GetMaxLevel(int id)
    {
        return Technologies != null && id >= 0 && id < Technologies.Length ? Technologies[id].Length - 1 : 0;
    }

    /// <summary>The highest level a troop of each grade may reach.</summary>
    public int[] LevelCaps;

    public int GetLevelCap(int grade)
    {
        return LevelCaps[grade];
    }

    public bool IsFlagSet(int bit)
    {
        return (Flags >> bit & 1) != 0;
    }
}
