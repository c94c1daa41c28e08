/// <summary>
/// A table of the game data, kept in Current; its other members come with the jobs that use them.
/// </summary>
public sealed class PlayerStats
{
    public static PlayerStats Current;

    /// <summary>The version of this table, sent back when asking for newer data.</summary>
    public string dcv;

    /// <summary>The gem price of one missing resource unit, and of one second of waiting.</summary>
    public double GemsPerResource = 0.01;
    public double GemsPerSecond = 0.01;

    public long GetTimeGemCost(long seconds) { return (long)System.Math.Ceiling(System.Math.Max(0, seconds) * GemsPerSecond); }

    /// <summary>The item rows.</summary>
    public System.Collections.Generic.List<ItemData2> Info = new System.Collections.Generic.List<ItemData2>();

    public ItemData2 GetItem(int id) { return Info.Find(item => item.ItemId == id); }
}
