/// <summary>
/// A battle's report, as DataResponse carries it; its members come with the jobs that use them.
/// </summary>
public sealed class BattleReport2
{
}
