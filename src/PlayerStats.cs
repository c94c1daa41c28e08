/// <summary>
/// A table of the game data, kept in Current; its other members come with the jobs that use them.
/// </summary>
public sealed class PlayerStats
{
    public static PlayerStats Current;

    /// <summary>The version of this table, sent back when asking for newer data.</summary>
    public string dcv;
}
