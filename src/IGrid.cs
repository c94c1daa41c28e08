/// <summary>
/// Exposes only width and height; this contract gives no access to cells.
/// </summary>
public interface IGrid {
    int GetWidth();
    int GetHeight();
}
