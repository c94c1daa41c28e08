/// <summary>
/// An event's rewards: the list shown under its detail, and the milestones its points bar climbs.
/// </summary>
public sealed class EventRewardTable
{
    [Column("A")]
    public EventReward[] Entries;

    [Column("B")]
    public EventMilestone[] Milestones;

    /// <summary>
    /// Where the points sit on the bar, 0 to 1: milestone i of n sits at (i + 1) / n and the bar runs
    /// straight between them. With milestones 100 and 500, 300 points give 0.75.
    /// </summary>
    public float GetProgress(long points)
    {
        long previous = 0;
        for (int i = 0; i < Milestones.Length; i++)
        {
            long score = Milestones[i].Score;
            if (points < score)
                return (i + (float)(points - previous) / (score - previous)) / Milestones.Length;
            previous = score;
        }
        return 1f;
    }
}
