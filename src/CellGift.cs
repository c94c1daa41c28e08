using System;

/// <summary>
/// A gift cell's next gift: when it comes and the wait between two gifts (Cooldown, seconds).
/// </summary>
public sealed class CellGift
{
    [Column("A")]
    public DateTime NextGiftTime;
    [Column("B")]
    public float Cooldown;

    public float NextGiftWaitSeconds
    {
        get { return (float)Math.Max(0d, (NextGiftTime - ServerClock.Now()).TotalSeconds); }
    }
}
