using System.Linq;

/// <summary>
/// The way of a march between two points of a continent.
/// </summary>
public static class WayPoint
{
    /// <summary>Whether the straight way between the points crosses a temple (a type 8 cell) in view.</summary>
    public static bool IsPathAcrossTemple(LocatedPointF to, LocatedPointF from)
    {
        Mineria.Data.PointF a = to.MapLocation, b = from.MapLocation;
        return MapViewManager.Instance.MapCellsInView.Any(cell => cell.Type == 8 && cell.MapBoundingBox.IntersectsLine(a.X, a.Y, b.X, b.Y));
    }
}
