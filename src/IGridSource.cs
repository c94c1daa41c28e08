/// <summary>
/// Maps x and y coordinates to a GridCell through one lookup method.
/// </summary>
public interface IGridSource {
    GridCell GetCell(int x, int y);
}
