using Mineria.GUI;
using UnityEngine;

/// <summary>
/// An icon on a continent's region map: placed over the map mask at a map position of the continent,
/// shown from a zoom level on, optionally naming a region.
/// </summary>
public sealed class MapMarker : UIControl
{
    private readonly UIWidget mapMask;
    private readonly Vector2 mapSize;
    private readonly Continent continent;
    private Vector2 offset;
    private int level;

    public MapMarker(string prefab, GameObject parent, UIWidget mapMask, Vector2 mapSize, Continent continent) : base(prefab, parent)
    {
        this.mapMask = mapMask;
        this.mapSize = mapSize;
        this.continent = continent;
    }

    /// <summary>Sets the map position the marker stands at.</summary>
    public void SetMapPosition(Vector2 mapPosition)
    {
        offset = mapPosition;
        UpdatePosition();
    }

    /// <summary>The zoom level from which the marker shows.</summary>
    public int GetMinZoomLevel()
    {
        return level;
    }

    public void SetMinZoomLevel(int zoomLevel)
    {
        level = zoomLevel;
    }

    /// <summary>Sets the icon's size.</summary>
    public void SetScale(float scale)
    {
        UIObject.transform.localScale = new Vector3(scale, scale * UIObject.transform.localScale.y / Mathf.Max(UIObject.transform.localScale.x, 0.0001f), 1f);
    }

    /// <summary>Names the region the marker stands for.</summary>
    public void SetRegion(MapCell2 region)
    {
        UIObject.GetChild<UILabel>("Label").text = region.ComplexMapCellID;
    }

    /// <summary>Moves the icon over its map position as the mask is now scaled and placed.</summary>
    public void UpdatePosition()
    {
        Vector3 onMask = new Vector3(offset.x / continent.ContinentWidth * mapSize.x - mapSize.x / 2f, offset.y / continent.ContinentHeight * mapSize.y - mapSize.y / 2f, 0f);
        UIObject.transform.position = mapMask.transform.TransformPoint(onMask);
    }
}
