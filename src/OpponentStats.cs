/// <summary>
/// The other player's stats, as the lord-info reply sends them beside the player's own (PlayerStats2).
/// </summary>
public sealed class OpponentStats
{
    public long LordLevel;
    public long VipLevel;
    public long Rank;
    public long Icon;
    public long Value5;
    public long Value6;
    public long Value7;
}
