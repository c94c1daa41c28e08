/// <summary>
/// A table of the game data, kept in Current; its other members come with the jobs that use them.
/// </summary>
public sealed class SeasonData
{
    public static SeasonData Current;

    /// <summary>The version of this table, sent back when asking for newer data.</summary>
    public string goz;
}
