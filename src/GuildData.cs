/// <summary>
/// A table of the game data, kept in Current; its other members come with the jobs that use them.
/// </summary>
public sealed class GuildData
{
    public static GuildData Current;

    /// <summary>The version of this table, sent back when asking for newer data.</summary>
    public string gml;

    /// <summary>The bonus kinds.</summary>
    public System.Collections.Generic.List<BonusCalculator> gmm;
}
