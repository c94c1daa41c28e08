/// <summary>
/// A bonus a building gives at one level of a season, in thousandths.
/// </summary>
public sealed class BonusLevel
{
    public int Value;
}
