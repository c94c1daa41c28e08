/// <summary>
/// The player's own stats, as the lord-info reply sends them beside another player's (OpponentStats).
/// </summary>
public sealed class PlayerStats2
{
    public long LordLevel;
    public long VipLevel;
    public long Rank;
    public long Icon;
    public long Value5;
    public long Value6;
    public long Value7;
}
