/// <summary>
/// Resolves an integer index to a placement that reports a position and an offset.
/// </summary>
public interface IPlacementProvider
{
    IPlacement FindPlacement(int index);
}
