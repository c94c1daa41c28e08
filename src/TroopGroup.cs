using Mineria.Data;
using UnityEngine;

/// <summary>
/// The marks around a building of the city view while it is selected or moved: its footprint, green
/// where it may stand and red where it may not (IsPlaceable), the arrows of a move, and its attack range.
/// </summary>
public sealed class TroopGroup : DisposableObject
{
    private readonly GameObject root;
    private bool placeable;

    private TroopGroup(int tileSize, Transform parent)
    {
        root = PrefabUtils.AddPrefabChild("City/TroopGroup", parent.gameObject);
        root.GetChild("Footprint").transform.localScale = new Vector3(tileSize, 1f, tileSize);
    }

    public static TroopGroup Create(int tileSize, Transform parent)
    {
        return new TroopGroup(tileSize, parent);
    }

    public GameObject GetRoot()
    {
        return root;
    }

    /// <summary>Whether the building may stand where it is now.</summary>
    public void SetPlaceable(bool placeable)
    {
        this.placeable = placeable;
        root.GetChild<UISprite>("Footprint").spriteName = placeable ? "TileGreen" : "TileRed";
    }

    public bool IsPlaceable()
    {
        return placeable;
    }

    /// <summary>Shows the arrows of a move.</summary>
    public void ShowArrows(bool moving)
    {
        root.GetChild("Arrows").SetActive(moving);
    }

    /// <summary>Shows the attack range, in tiles; 0 hides it.</summary>
    public void ShowRange(int range)
    {
        GameObject ring = root.GetChild("Range");
        ring.SetActive(range > 0);
        ring.transform.localScale = new Vector3(range * 2, 1f, range * 2);
    }

    protected override void _DisposeInternal()
    {
        Object.Destroy(root);
    }
}
