/// <summary>
/// The reward and item table of the game data, kept in Current.
/// </summary>
public sealed class RewardTable
{
    public static RewardTable Current;

    /// <summary>The version of this table, sent back when asking for newer data.</summary>
    public string lhf;
    public ItemDefinition[] items;
    public Range[] ranges;

    public ItemDefinition GetItem(int id)
    {
        return items == null ? null : System.Array.Find(items, item => item.id == id);
    }

    /// <summary>
    /// How many reward ranges the stat's points have reached (a range is reached at its minLevel); 0 for none.
    /// </summary>
    public int GetScore(StatEntry stat)
    {
        return stat == null || ranges == null ? 0 : System.Array.FindAll(ranges, range => range.minLevel <= stat.RankingUploadCost).Length;
    }

    public sealed class Range
    {
        public int minLevel;
        public int maxLevel;
        public RewardKind reward;
    }
}
