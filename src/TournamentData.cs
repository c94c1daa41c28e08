/// <summary>
/// A table of the game data, kept in Current; its other members come with the jobs that use them.
/// </summary>
public sealed class TournamentData
{
    public static TournamentData Current;

    /// <summary>The version of this table, sent back when asking for newer data.</summary>
    public string iyk;

    /// <summary>Forgets the table's version, so the next game-data request brings it anew.</summary>
    public static void RequestUpdate(int kind)
    {
        if (Current != null)
            Current.iyk = null;
    }
}
