/// <summary>
/// A deal of the weekly deals table.
/// </summary>
public sealed class bfg
{
    public string Id;
    public string Name;
}
