/// <summary>
/// The guild's help requests for the logged-in player; its other members come with the jobs that use them.
/// </summary>
public static class HelpSystem
{
    private static int helpCount;

    /// <summary>
    /// The help counted for the logged-in player.
    /// </summary>
    public static int GetHelpCount()
    {
        return helpCount;
    }

    /// <summary>
    /// Starts over for a player just logged in: no help counted yet.
    /// </summary>
    public static void ResetHelpCount()
    {
        helpCount = 0;
    }
}
