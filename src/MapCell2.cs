/// <summary>
/// A region of a continent's map.
/// </summary>
public sealed class MapCell2
{
    public bool IsGuildHomeland;
    /// <summary>The region's ring from the centre (guild war), its element and its temple.</summary>
    public int Layer;
    public int ElementId;
    public TempleInfo TempleInfo;
}
