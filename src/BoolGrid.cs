/// <summary>
/// A width by height grid of flags; a cell outside it reads false.
/// </summary>
public sealed class BoolGrid : IGrid
{
    private readonly bool[,] cells;

    public BoolGrid(int width, int height)
    {
        cells = new bool[width, height];
    }

    public bool this[int x, int y]
    {
        set { cells[x, y] = value; }
    }

    public int GetWidth()
    {
        return cells.GetLength(0);
    }

    public int GetHeight()
    {
        return cells.GetLength(1);
    }

    public bool GetCell(int x, int y)
    {
        return 0 <= x && x < GetWidth() && 0 <= y && y < GetHeight() && cells[x, y];
    }
}
