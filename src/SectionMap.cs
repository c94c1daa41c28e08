using Mineria.Data;

/// <summary>
/// A continent's regions (MapCell2, one per region of SectionWidth by SectionHeight cells, by column
/// then row) and its faction borders (rectangles of map cells, with the faction of each).
/// </summary>
public sealed class SectionMap
{
    public Rectangle[] FactionBorders;
    public int[] BorderFactions;
    public MapCell2[][] mfr;
    public int SectionWidth;
    public int SectionHeight;

    public MapCell2[][] Cells
    {
        get { return mfr; }
    }

    /// <summary>The region that holds the map position; an empty one outside the map.</summary>
    public MapCell2 GetBlock(int x, int y)
    {
        return GetCell(x < 0 ? -1 : x / SectionWidth, y < 0 ? -1 : y / SectionHeight);
    }

    /// <summary>The region at the place given in regions; an empty one outside the map.</summary>
    public MapCell2 GetCell(int x, int y)
    {
        return x >= 0 && y >= 0 && x < mfr.Length && y < mfr[x].Length && mfr[x][y] != null ? mfr[x][y] : new MapCell2();
    }

    /// <summary>The faction of the faction border given.</summary>
    public int GetBorderFaction(int border)
    {
        return BorderFactions[border];
    }

    /// <summary>Whether a guild holds the region at the place given.</summary>
    public bool IsGuildHeld(int x, int y)
    {
        return GetCell(x, y).cov != null;
    }
}
