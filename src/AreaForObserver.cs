using ServiceHub.Model;
using UnityEngine;

/// <summary>
/// The full view of a map cell in CellDetailDialog: the cell's name, level, place, owner and what it
/// holds, laid out in the view's area.
/// </summary>
public sealed class AreaForObserver : Mineria.Data.DisposableObject
{
    private readonly GameObject root;

    public AreaForObserver(GameObject root, Rect viewRect, MapCell cell)
    {
        this.root = root;
        root.transform.localPosition = new Vector3(viewRect.x + viewRect.width / 2f - ScreenInfo.GetSize().x / 2f, 0f, 0f);
        root.GetChild<UILabel>("Name").text = cell.Name;
        root.GetChild<UILabel>("Level").text = cell.Level.ToString();
        root.GetChild<UILabel>("Coords").text = cell.Coords;
        root.GetChild<UILabel>("Owner").text = cell.Lord == null ? string.Empty : cell.Lord.Name;
        root.GetChild<UILabel>("Resource").text = cell.Resource == null ? string.Empty : cell.Resource.Inventory.ToString();
        root.GetChild<UILabel>("Army").text = cell.Army == null ? string.Empty : cell.Army.ArmyID;
    }

    public GameObject GetRoot()
    {
        return root;
    }
}
