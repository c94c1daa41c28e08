using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A row of the mark list: the marked cell's continent and coordinates.
/// </summary>
public sealed class MarkItem : UIControl
{
    private MapLocationLink _location;

    public MarkItem(GameObject parent) : base("ItemDataQiMark", parent)
    {
    }

    public MapLocationLink GetLocation()
    {
        return _location;
    }

    public void SetLocation(MapLocationLink location)
    {
        _location = location;
        UIObject.GetChild<UILabel>("Label").text = string.Format("{0} {1},{2}", location.ContinentCode, location.X, location.Y);
    }
}
