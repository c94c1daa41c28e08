/// <summary>
/// A deal of the weekly deals table.
/// </summary>
public sealed class WeeklyDeal
{
    public string Id;
    public string Name;
}
