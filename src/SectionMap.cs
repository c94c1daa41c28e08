using Mineria.Data;

/// <summary>
/// A continent's regions (MapCell2, one per region of SectionWidth by SectionHeight cells) and its
/// faction borders (rectangles of map cells).
/// </summary>
public sealed class SectionMap
{
    public Rectangle[] FactionBorders;
    public MapCell2[,] Sections;
    public int SectionWidth;
    public int SectionHeight;

    /// <summary>The region that holds the map position; an empty one outside the map.</summary>
    public MapCell2 GetBlock(int x, int y)
    {
        int column = x < 0 ? -1 : x / SectionWidth, row = y < 0 ? -1 : y / SectionHeight;
        return column >= 0 && row >= 0 && column < Sections.GetLength(0) && row < Sections.GetLength(1) ? Sections[column, row] : new MapCell2();
    }
}
