using Mineria.Data;
using ServiceHub.Model;

/// <summary>
/// A block of 32 by 32 cells of a continent (block bve, bvf), with the cells and standing armies on it.
/// </summary>
public sealed class MapBlock
{
    public Continent Parent;
    public int bve;
    public int bvf;
    public readonly ObservableItemSet<MapCell> MapCells = new ObservableItemSet<MapCell>(cell => cell.ItemID);
    public readonly ObservableItemSet<Army> Armies = new ObservableItemSet<Army>(army => army.ArmyID);

    public string Key
    {
        get { return GetBlockKey(Parent, bve, bvf); }
    }

    public static string GetBlockKey(Continent continent, int blockX, int blockY)
    {
        return continent.ID + ":" + blockX + ":" + blockY;
    }
}
