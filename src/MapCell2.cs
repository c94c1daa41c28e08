/// <summary>
/// A region of a continent's map.
/// </summary>
public sealed class MapCell2
{
    public bool IsGuildHomeland;
}
