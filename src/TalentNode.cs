/*
 * Holds one talent as an index and a level. Every derived value queries Maintenance.Current with
 * those two numbers. IsNextLevelLocked checks the next level's requirements against the main
 * hero's TalentNode array through the static requirement helpers.
 */
using Mineria.Data;

public sealed class TalentNode : ObservableEntity
{
    [Column("A")]
    public int TalentIndex;

    [Column("B")]
    public int Level
    {
        get { return level; }
        set { _SetProperty("Level", ref level, value); }
    }

    [Exposed]
    public TalentLevelInfo Info
    {
        get { return Maintenance.Current.GetTalentLevel(TalentIndex, level); }
    }

    [Exposed]
    public int MaxLevel
    {
        get { return Maintenance.Current.GetTalentMaxLevel(TalentIndex); }
    }

    [Exposed]
    public int CurrentPoints
    {
        get { return Maintenance.Current.GetTalentCost(TalentIndex, level); }
    }

    [Exposed]
    public int TotalPoints
    {
        // Costs are looked up at MaxLevel, while CurrentPoints uses the current level.
        get { return Maintenance.Current.GetTalentCost(TalentIndex, MaxLevel); }
    }

    [Exposed]
    public TalentLevelInfo NextLevelInfo
    {
        get
        {
            TalentLevelInfo info = null;
            // Returns null at or above MaxLevel, and IsNextLevelLocked then reports unlocked.
            if (Level < MaxLevel)
                info = Maintenance.Current.GetTalentLevel(TalentIndex, Level + 1);
            return info;
        }
    }

    [Exposed]
    public bool IsNextLevelLocked
    {
        get
        {
            bool locked = false;
            TalentLevelInfo nextLevelInfo = NextLevelInfo;
            if (nextLevelInfo != null)
            {
                locked = !AreAllRequirementsMet(PlayerState.Current.MainHero.Units, nextLevelInfo.lag);
            }
            return locked;
        }
    }

    public static bool AreAllRequirementsMet(TalentNode[] Stat, ColumnPair[] conditions)
    {
        bool satisfied = true;

        // Null or empty conditions count as met. The loop stops at the first unmet condition.
        if (conditions != null)
            for (int i = 0; i < conditions.Length && satisfied; ++i)
                satisfied = IsRequirementMet(Stat, conditions[i]);
        return satisfied;
    }

    public static bool IsRequirementMet(TalentNode[] Stat, ColumnPair condition)
    {
        bool satisfied = false;
        // PrimaryColumn indexes the array and SecondaryColumn is the minimum level. For example,
        // {3, 5} is met when Stat[3].Level is at least 5. A null array or an index past the end is
        // unmet.
        if (Stat != null && condition.PrimaryColumn < Stat.Length)
        {
            satisfied = (Stat[condition.PrimaryColumn].Level >= condition.SecondaryColumn);
        }
        return satisfied;
    }

    [Exposed]
    private int level;
}
