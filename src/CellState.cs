/// <summary>
/// What a map cell's reply says of the cell's state.
/// </summary>
public enum CellState
{
}
