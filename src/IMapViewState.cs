/// <summary>
/// Holds a map view's faction number, coat of arms and visible rectangle, each readable and
/// settable.
/// </summary>
public interface IMapViewState
{
    int Faction { get; set; }
    CoatOfArms CoA { get; set; }
    Mineria.Data.Rectangle ViewRect { get; set; }
}
