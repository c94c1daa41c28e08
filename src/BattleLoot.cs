using Mineria.Data;

/// <summary>
/// What an attacking army takes in a battle, against the loads it can carry.
/// </summary>
public sealed class BattleLoot : ObservableEntity, IResourceStatus
{
    private long crystal;
    private long mithril;
    private long gold;
    private float honor;

    public BattleLoot(long resourceLoad, long goldLoad)
    {
        ResourceLoad = resourceLoad;
        GoldLoad = goldLoad;
    }

    public long ResourceLoad { get; }
    public long GoldLoad { get; }
    public long Crystal { get { return crystal; } set { _SetProperty(ref crystal, value); } }
    public long Mithril { get { return mithril; } set { _SetProperty(ref mithril, value); } }
    public long Gold { get { return gold; } set { _SetProperty(ref gold, value); } }
    public float Honor { get { return honor; } set { _SetProperty(ref honor, value); } }
}
