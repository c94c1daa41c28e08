/// <summary>
/// How many buildings of a type a city may hold at a city hall level.
/// </summary>
public sealed class BuildingLimit
{
    public int Type;
    public int Count;
}
