/*
 * Describes a scheduled event and works out its phase from the server clock. Timing shifts the
 * effective window from the base times: StartTime is BaseStartTime plus Timing.Duration seconds,
 * and EndTime is BaseEndTime minus Timing.Order seconds. That gives four phases: waiting before
 * StartTime, active until EndTime, closed until BaseEndTime, and expired after. Each period
 * property returns the time left in its phase and zero outside it.
 */
using System;

public sealed class TimedEventInfo
{
    [Column("ID")]
    public string Id;
    [Column("A")]
    public string Name;
    [Column("B")]
    public DateTime BaseStartTime;
    [Column("C")]
    public DateTime BaseEndTime;
    [Column("F")]
    public int Priority;
    [Column("U")]
    public EventReward[] Rewards;
    [Column("V")]
    public EventTask[] Tasks;
    [Column("W")]
    public EventMilestone[] Milestones;
    [Column("X")]
    public EventRules Rules;
    [Column("Y")]
    public ModeInfo Timing;
    [Column("Z")]
    public EventStage[] Stages;

    [Exposed]
    public bool IsExpired
    {
        get { return BaseEndTime <= ServerClock.GetTime(); }
    }

    [Exposed]
    public bool IsClosed
    {
        // Closed covers the span between the shifted end and the base end. With Order 3600 this is
        // the final hour before BaseEndTime.
        get { return EndTime <= ServerClock.GetTime() && ServerClock.GetTime() < BaseEndTime; }
    }

    [Exposed]
    public bool IsActive
    {
        get { return StartTime <= ServerClock.GetTime() && ServerClock.GetTime() < EndTime; }
    }

    [Exposed]
    public bool IsWaiting
    {
        get { return ServerClock.GetTime() < StartTime; }
    }

    [Exposed]
    public bool IsWaitingForBattle
    {
        get
        {
            bool waiting = false;
            if (IsActive && Timing != null && Timing.IsLastOneStanding)
            {
                // In last-one-standing mode, the first Tier seconds of the active window count as
                // waiting for battle. Tier 300 covers the first five minutes after StartTime.
                waiting = ServerClock.GetTime() < StartTime.AddSeconds(Timing.Tier);
            }
            return waiting;
        }
    }

    [Exposed]
    public DateTime StartTime
    {
        get { return BaseStartTime.AddSeconds(Timing.Duration); }
    }

    [Exposed]
    public DateTime EndTime
    {
        get { return BaseEndTime.AddSeconds(Timing.Order * -1); }
    }

    [Exposed]
    public TimeSpan LeadingPeriod
    {
        get
        {
            TimeSpan period = TimeSpan.Zero;
            if (IsWaiting)
            {
                period = StartTime - ServerClock.GetTime();
            }
            return period;
        }
    }

    [Exposed]
    public TimeSpan RemainingPeriod
    {
        get
        {
            TimeSpan period = TimeSpan.Zero;
            if (IsActive)
            {
                period = EndTime - ServerClock.GetTime();
            }
            return period;
        }
    }

    [Exposed]
    public TimeSpan BattleWaitingPeriod
    {
        get
        {
            TimeSpan period = TimeSpan.Zero;
            if (IsWaitingForBattle)
            {
                period = StartTime.AddSeconds(Timing.Tier) - ServerClock.GetTime();
            }
            return period;
        }
    }

    public int GetScoreGap(StatEntry first, StatEntry second)
    {
        int gap;
        if (Timing != null && Timing.Rewards != null)
        {
            // Score difference taken from the reward table, never below zero. Without a reward
            // table the gap is 0.
            gap = Math.Max(0, Timing.Rewards.GetScore(first) - Timing.Rewards.GetScore(second));
        }
        else
        {
            gap = 0;
        }
        return gap;
    }

    public bool ContainsTag(string tag)
    {
        bool found = false;
        if (Timing != null && Timing.RankGroups != null)
        {
            foreach (string[] group in Timing.RankGroups)
            {
                // Only groups with at least two entries can match, so a group holding a single tag
                // never does.
                if (group != null && group.Length > 1 && Array.IndexOf(group, tag) >= 0)
                {
                    found = true;
                    break;
                }
            }
        }
        return found;
    }
}
