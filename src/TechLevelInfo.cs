/// <summary>
/// A technology level's effect: its value in thousandths (for a troop-level technology, the troop level
/// times 1000).
/// </summary>
public sealed class TechLevelInfo
{
    public int dwv;
}
