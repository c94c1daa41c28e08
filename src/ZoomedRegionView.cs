using Mineria.GUI;
using UnityEngine;

/// <summary>
/// The overview of the world's continents shown when the region map is zoomed out: one tile per
/// continent, placed by its place in the grid of continents (GridX, GridY) around the first one; a tap
/// on a tile selects that continent.
/// </summary>
public sealed class ZoomedRegionView : UIControl
{
    public delegate void RegionSelectedHandler(Continent region);

    private readonly Continent origin;
    private readonly float tileWidth, tileHeight;
    private RegionSelectedHandler selected;

    public ZoomedRegionView(GameObject parent, Continent region) : base("ZoomedRegionView", parent)
    {
        origin = BundleOffer.Current.Continents[0];
        tileWidth = BundleOffer.Current.DefaultContinentSectionWidth * 128;
        tileHeight = BundleOffer.Current.DefaultContinentSectionHeight * 128;
        GameObject grid = UIObject.GetChild(MessageFactory.LookupString(1648936409));
        foreach (Continent continent in BundleOffer.Current.Continents)
        {
            if (continent.IsSystem)
                continue;
            Continent shown = continent;
            GameObject tile = PrefabUtils.AddPrefabChild("ZoomedRegion", grid);
            tile.name = continent.KingdomNameWithID;
            tile.transform.localPosition = new Vector3((continent.GridX - origin.GridX) * tileWidth, (continent.GridY - origin.GridY) * tileHeight, 0f);
            tile.GetEventListener().onClick = sender =>
            {
                if (selected != null)
                    selected(shown);
            };
        }
        MarkRegion(region);
    }

    /// <summary>The continent the grid is placed around.</summary>
    public Continent GetOrigin()
    {
        return origin;
    }

    /// <summary>The continent whose tile holds the point (in the grid's space); null for none.</summary>
    public Continent FindContinentAt(Vector2 point)
    {
        int column = Mathf.FloorToInt(point.x / tileWidth + 0.5f) + origin.GridX, row = Mathf.FloorToInt(point.y / tileHeight + 0.5f) + origin.GridY;
        return System.Array.Find(BundleOffer.Current.Continents, continent => !continent.IsSystem && continent.GridX == column && continent.GridY == row);
    }

    public void SetSelectedHandler(RegionSelectedHandler handler)
    {
        selected = handler;
    }

    /// <summary>Marks the continent shown in the region map.</summary>
    public void MarkRegion(Continent region)
    {
        foreach (Continent continent in BundleOffer.Current.Continents)
        {
            GameObject tile = UIObject.GetChild(MessageFactory.LookupString(1648936409), continent.KingdomNameWithID);
            if (tile != null)
                tile.GetChild<UILabel>("Label").text = continent == region ? "[" + continent.KingdomNameWithID + "]" : continent.KingdomNameWithID;
        }
    }

    /// <summary>Scales the grid with the region map.</summary>
    public void SetScale(float scale)
    {
        UIObject.GetChild(MessageFactory.LookupString(1648936409)).transform.localScale = Vector3.one * scale;
    }
}
