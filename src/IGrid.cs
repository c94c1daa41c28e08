/// <summary>
/// Width, height, and whether the cell at x, y is open.
/// </summary>
public interface IGrid {
    int GetWidth();
    int GetHeight();
    bool GetCell(int x, int y);
}
