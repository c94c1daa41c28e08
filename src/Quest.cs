/// <summary>
/// Holds one quest's stored columns and derives values from them: completion once currentCount
/// reaches targetCount, type flags for questType 2 and 3, and a localized title, description and
/// item reward name.
/// </summary>
public sealed class Quest
{
    [Column("A")]
    public RawRecord definition;
    [Column("B")]
    public int currentCount;
    [Column("C")]
    public int targetCount;
    [Column("D")]
    public int rewardAmount;
    [Column("F")]
    public int questType;
    [Column("G")]
    public string itemRewardKey;

    public Quest() { }

    [Exposed]
    public bool IsCompleted
    {
        get { return currentCount >= targetCount; }
    }

    [Exposed]
    public bool IsAlmightyQuest
    {
        get { return questType == 2; }
    }

    [Exposed]
    public bool IsHonorBdageQuest
    {
        get { return questType == 3; }
    }

    [Exposed]
    public string Title
    {
        get { return Localization.Get(definition.Icon); }
    }

    [Exposed]
    public string Description
    {
        get
        {
            // An empty category passes an empty string into the tooltip format, along with the
            // target count and reward amount.
            var category = string.IsNullOrEmpty(definition.Category) ? string.Empty : Localization.Get(definition.Category);
            return TimeFormatter.Format(definition.Tooltip, new object[] { targetCount, category, rewardAmount });
        }
    }

    [Exposed]
    public string ItemRewardName
    {
        // No reward key gives an empty name instead of a lookup.
        get { return string.IsNullOrEmpty(itemRewardKey) ? string.Empty : Localization.Get(itemRewardKey); }
    }
}
