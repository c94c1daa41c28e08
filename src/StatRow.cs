/// <summary>
/// One line of two players' stats side by side: the player's own value and the other player's.
/// </summary>
public sealed class StatRow
{
    public string Title;
    public long Value;
    public long CompareValue;
}
