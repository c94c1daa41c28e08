using Mineria.Data;

/// <summary>
/// A guild member's call for help, with the battle report it is about; GuildHelp lists the guild's open
/// calls.
/// </summary>
public sealed class GuildHelpService
{
    public static readonly ObservableList<GuildHelpService> GuildHelp = new ObservableList<GuildHelpService>();

    public bool IsReplayEnabled;
    /// <summary>The battle's replay; null when the server kept none.</summary>
    public string ReplayData;
    public ReportInfo ReportInfo;

    public static int GuildHelpCount
    {
        get { return GuildHelp.Count; }
    }
}
