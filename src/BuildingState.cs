/*
 * Holds one typed entry's level, state and upgrade timing. From that state, the server clock and
 * the current player, it derives whether the next level can be researched. Stored values are
 * written through _SetProperty with a looked-up name; the flags are computed again on every read.
 * The upgrade checks form a chain: IsNextLevelLocked feeds IsUpgradable, which feeds
 * IsReadyForUpgrade, and each adds a condition on the next level's Technology. Static helpers
 * check prerequisites against an array indexed by type id, and pad that array so every index has a
 * state.
 */
using System;
using Mineria.Data;

public sealed class BuildingState : ObservableEntity
{
    [Column("A")]
    public int TypeId;
    [Exposed]
    private int _level;
    [Exposed]
    private int _state;
    [Exposed]
    private DateTime _upgradeReady;
    [Exposed]
    private int _helpRequest;
    [Exposed]
    private TimeSpan _researchTime;

    [Column("B")]
    public int Level
    {
        get { return _level; }
        set { _SetProperty(MessageFactory.LookupString(1648912454), ref _level, value); }
    }

    [Column("C")]
    public int State
    {
        get { return _state; }
        set { _SetProperty(MessageFactory.LookupString(1648891724), ref _state, value); }
    }

    [Column("D")]
    public DateTime UpgradeReady
    {
        get { return _upgradeReady; }
        set { _SetProperty(MessageFactory.LookupString(1648975597), ref _upgradeReady, value); }
    }

    [Column("E")]
    public int HelpRequest
    {
        get { return _helpRequest; }
        set { _SetProperty(MessageFactory.LookupString(1648975536), ref _helpRequest, value); }
    }

    [Exposed]
    public bool IsGuildHelpAvailable
    {
        // True only while the player-wide flag allows help and HelpRequest does not exceed the
        // current level. For example, HelpRequest 5 at level 4 gives false.
        get { return PlayerState.Current.IsGuildHelpAvailable && !(_helpRequest > _level); }
    }

    [Exposed]
    public TimeSpan ResearchTime
    {
        get { return _researchTime; }
    }

    public void UpdateResearchTime(DateTime now)
    {
        // Remaining time is clamped at zero. A ready time 90 s after now gives 90 s; a ready time
        // already past gives zero.
        _SetProperty(MessageFactory.LookupString(1648942661), ref _researchTime, TimeSpan.FromSeconds(Math.Max(0d, (UpgradeReady - now).TotalSeconds)));
    }

    [Exposed]
    public Technology Info
    {
        get { return NotificationList.Current.GetTechnology(TypeId, _level); }
    }

    [Exposed]
    public int MaxLevel
    {
        get { return NotificationList.Current.GetMaxLevel(TypeId); }
    }

    [Exposed]
    public Technology NextLevelInfo
    {
        get
        {
            Technology next = null;
            if (Level < MaxLevel)
            {
                next = NotificationList.Current.GetTechnology(TypeId, Level + 1);
            }
            return next;
        }
    }

    [Exposed]
    public bool IsResearching
    {
        // State 1 counts as researching only while the ready time is still ahead of the server
        // clock. A finished timer therefore reads as not researching even before State changes.
        get { return State == 1 && UpgradeReady > ServerClock.GetTime(); }
    }

    [Exposed]
    public float ResearchProgress
    {
        get
        {
            float progress = 1f;
            if (IsResearching)
            {
                Technology next = NextLevelInfo;
                if (next != null)
                {
                    // Fraction done is 1 minus time left over the next level's full costTime, so
                    // 25 s left of 100 gives 0.75. It stays 1 when nothing is being researched or
                    // there is no next level.
                    progress = 1f - (float)((UpgradeReady - ServerClock.GetTime()).TotalSeconds / next.Requirements.costTime);
                }
            }
            return progress;
        }
    }

    [Exposed]
    public bool IsNextLevelLocked
    {
        get
        {
            // A MaxLevel of 0 locks outright. At max level NextLevelInfo is null, so this stays
            // false, but IsUpgradable still returns false because it needs a next level.
            bool locked = MaxLevel == 0;
            if (!locked)
            {
                Technology next = NextLevelInfo;
                if (next != null)
                {
                    locked = next.IsDisabled || next.IsSecret || next.IsBlockedIn(PlayerState.Current.Continent) || !AreRequirementsMet(PlayerState.Current.Technologies, next.Prerequisites);
                }
            }
            return locked;
        }
    }

    [Exposed]
    public bool IsUpgradable
    {
        get
        {
            bool upgradable = false;
            if (!IsNextLevelLocked)
            {
                Technology next = NextLevelInfo;
                // The main city must hold the resource named by the next level's unlockType, at
                // unlockLevel.
                if (next != null && PlayerState.Current.MainCity.HasResource(next.Requirements.unlockType, next.Requirements.unlockLevel))
                {
                    upgradable = true;
                }
            }
            return upgradable;
        }
    }

    [Exposed]
    public bool IsReadyForUpgrade
    {
        get
        {
            bool ready = false;
            if (IsUpgradable)
            {
                Technology next = NextLevelInfo;
                // Each available amount is compared with its cost field as paired here: crystal
                // against costMetal, mithril against costMineral, gold against costEnergy.
                if (next != null && PlayerState.Current.MainCity.CrystalAvailable >= next.Requirements.costMetal && PlayerState.Current.MainCity.MithrilAvailable >= next.Requirements.costMineral && PlayerState.Current.MainCity.GoldAvailable >= next.Requirements.costEnergy)
                {
                    ready = true;
                }
            }
            return ready;
        }
    }

    public long GetUpgradeCost(SlotInfo slot)
    {
        Technology next = NotificationList.Current.GetTechnology(TypeId, Level + 1);
        // Gem cost of the next level, with negative values raised to 0 and fractions rounded up,
        // so 12.2 becomes 13.
        return (long)Math.Ceiling(Math.Max(0d, next.Requirements.GetGemCost(slot)));
    }

    public long GetHelpSpeedup(DateTime now)
    {
        // Seconds until ready, with fractions dropped, turned into a gem cost by PlayerStats.
        return PlayerStats.Current.GetTimeGemCost((long)(UpgradeReady - now).TotalSeconds);
    }

    public static bool AreRequirementsMet(BuildingState[] states, ColumnPair[] requirements)
    {
        bool met = true;
        if (requirements != null)
        {
            // Stops at the first unmet prerequisite. A null list counts as met.
            for (int i = 0; i < requirements.Length && met; i++)
            {
                met = IsRequirementMet(states, requirements[i]);
            }
        }
        return met;
    }

    public static bool IsRequirementMet(BuildingState[] states, ColumnPair requirement)
    {
        bool met = false;
        // PrimaryColumn indexes the state array and SecondaryColumn is the level that state must
        // reach. A null array or an index past the end counts as unmet.
        if (states != null && requirement.PrimaryColumn < states.Length)
        {
            met = states[requirement.PrimaryColumn].Level >= requirement.SecondaryColumn;
        }
        return met;
    }

    public static bool AreAllResearchIdle(BuildingState[] states)
    {
        bool idle = true;
        if (states != null)
        {
            for (int i = 0; i < states.Length; i++)
            {
                // Null slots are skipped, and a null array counts as idle.
                if (states[i] != null && states[i].IsResearching)
                {
                    idle = false;
                    break;
                }
            }
        }
        return idle;
    }

    public static BuildingState[] EnsureSlots(BuildingState[] states, int count)
    {
        BuildingState[] result = states;
        // The array only grows; one longer than count is kept as is. With 3 states and count 5, a
        // new array of 5 receives the 3 copies, then slots 3 and 4 get new states with TypeId 3
        // and 4. Null slots anywhere are filled the same way.
        if (states == null || states.Length < count)
        {
            result = new BuildingState[count];
            if (states != null)
            {
                Array.Copy(states, result, states.Length);
            }
        }
        for (int i = 0; i < result.Length; i++)
        {
            if (result[i] == null)
            {
                result[i] = new BuildingState { TypeId = i };
            }
        }
        return result;
    }
}
