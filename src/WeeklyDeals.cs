/// <summary>
/// A table of the game data, kept in Current; its other members come with the jobs that use them.
/// </summary>
public sealed class WeeklyDeals
{
    public static WeeklyDeals Current;

    /// <summary>The version of this table, sent back when asking for newer data.</summary>
    public string kfd;

    public WeeklyDeal[] Deals = new WeeklyDeal[0];

    /// <summary>The deal of the id; null if there is none.</summary>
    public WeeklyDeal FindDeal(string id) { return System.Array.Find(Deals, deal => deal.Id == id); }
}
