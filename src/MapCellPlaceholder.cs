/// <summary>
/// A cell of the map as a tap picked it: the map cell it stands for.
/// </summary>
public sealed class MapCellPlaceholder
{
    public ServiceHub.Model.MapCell MapCellPlaceHolder;
}
