/// <summary>
/// Row with score, rank, level, player name and order from columns A to E; CompareTo sorts lower
/// scores first and breaks equal scores by order.
/// </summary>
public sealed class InventoryItem : System.IComparable<InventoryItem> {
    [Column("A")]
    public long score;
    [Column("B")]
    public int rank;
    [Column("C")]
    public int level;
    [Column("D")]
    public string playerName;
    [Column("E")]
    public int order;
    public InventoryItem() {
    }
    public int CompareTo(InventoryItem other) {
        int result;
        if (score != other.score) {
            result = score.CompareTo(other.score);
        } else {
            result = order.CompareTo(other.order);
        }
        return result;
    }
}
