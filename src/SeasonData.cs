/// <summary>
/// A table of the game data, kept in Current; its other members come with the jobs that use them.
/// </summary>
public sealed class SeasonData
{
    public static SeasonData Current;

    /// <summary>The version of this table, sent back when asking for newer data.</summary>
    public string goz;

    /// <summary>The almighty upgrade prices by building type, each by almighty level (0 unused).</summary>
    public Cost[][] AlmightyCosts = new Cost[0][];
    /// <summary>The bonuses each building type's almighty levels raise.</summary>
    public BonusCalculator[][] AlmightyBonuses = new BonusCalculator[0][];
    /// <summary>The values of those bonuses by building type and almighty level.</summary>
    public BonusLevel[][][] AlmightyBonusLevels = new BonusLevel[0][][];

    public BonusLevel[] GetBonusLevels(long type, long level) { return type >= 0 && type < AlmightyBonusLevels.Length && AlmightyBonusLevels[type] != null && level < AlmightyBonusLevels[type].Length ? AlmightyBonusLevels[type][level] : null; }

    public BonusCalculator[] GetBonuses(long type) { return type >= 0 && type < AlmightyBonuses.Length ? AlmightyBonuses[type] : null; }

    public bool HasAlmightyLevel(long type) { return type >= 0 && type < AlmightyCosts.Length && AlmightyCosts[type] != null && AlmightyCosts[type].Length > 1; }

    public int GetAlmightyMaxLevel(long type) { return AlmightyCosts[type].Length - 1; }

    public Cost GetAlmightyCost(long type, long level) { return HasAlmightyLevel(type) && level < AlmightyCosts[type].Length ? AlmightyCosts[type][level] : null; }

    /// <summary>The items the next almighty level takes.</summary>
    public long GetAlmightyCostAmount(long type, long level)
    {
        Cost cost = GetAlmightyCost(type, level + 1);
        return cost == null || cost.costItem == null ? 0 : cost.costItem.Amount;
    }
}
