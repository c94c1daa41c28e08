/// <summary>
/// A battle report as a call for help names it.
/// </summary>
public sealed class ReportInfo
{
    public string ReportId;
}
