/// <summary>
/// A point that belongs to a map
/// </summary>
public sealed class LocatedPointF : Mineria.Data.PointF
{
	// The map that holds this point
	public Continent Map;

	// Constructor
	public LocatedPointF()
	{
	}

	// Gets the location of the point in map coordinates 
	public Mineria.Data.PointF MapLocation
	{
		get
		{
			// Map must be set before this is read, or a NullReferenceException is thrown.
			return (Mineria.Data.PointF)Map.WorldToMap((UnityEngine.Vector2)(Mineria.Data.PointF)this);
		}
	}
}
