/*
 * Holds one game mode or event record mapped from lettered columns. Boolean properties read single
 * bits of ModeFlags and ExtendedFlags. Helper methods test whether two keys are members of the
 * mode and whether they share a team group, check city coverage against the contested city, and
 * pick a reward by player level.
 */
using System;

public sealed class ModeInfo
{
	//data
	[Column("A")]
	public string Key;
	[Column("B")]
	public int Capacity;
	[Column("C")]
	public int Duration;
	[Column("D")]
	public int Cost;
	[Column("E")]
	public RewardTable Rewards;
	[Column("G")]
	public string[] MemberKeys;
	[Column("H")]
	public string NameKey;
	[Column("I")]
	public string DescriptionKey;
	[Column("J")]
	public string IconName;
	[Column("K")]
	public int ModeFlags;
	[Column("M")]
	public int Order;
	[Column("P")]
	public string[][] TeamGroups;
	[Column("W")]
	public string Category;
	[Column("Y")]
	public string Tag;
	[Column("AA")]
	public string AssetPath;
	[Column("AB")]
	public string[] Tags;
	[Column("AG")]
	public string[][] RankGroups;
	[Column("AH")]
	public int Tier;
	[Column("AQ")]
	public int ExtendedFlags;
	/// <summary>The stages at which a stat of the event is shown to the player.</summary>
	[Column("AR")]
	public int[] StatStages;
	/// <summary>The cities that a kingdom event covers.</summary>
	[Column("AS")]
	public string[] CoveredCities;
	/// <summary>The city the event is fought over.</summary>
	[Column("AT")]
	public string ContestedCity;
	[Column("AU")]
	public EventRewardTable RewardInfo;
	[Column("AV")]
	public string TitleKey;
	[Column("AW")]
	public string SubtitleKey;
	[Column("AX")]
	public string IconPrefab;

	//constructor
	public ModeInfo()
	{
	}

	[Exposed]
	public string Name
	{
		get { return Localization.Get(NameKey); }
	}

	[Exposed]
	public bool IsSolo
	{
		// Each flag property tests one bit; for example, ModeFlags 1025 (1024 + 1) makes IsSolo
		// and IsTeam true and all other ModeFlags properties false.
		get { return (ModeFlags & 1) > 0; }
	}

	[Exposed]
	public bool IsGuild
	{
		get { return (ModeFlags & 2) > 0; }
	}

	[Exposed]
	public bool IsKingdom
	{
		get { return (ModeFlags & 4) > 0; }
	}

	[Exposed]
	public bool IsArena
	{
		get { return (ModeFlags & 8) > 0; }
	}

	[Exposed]
	public bool IsLeaderboard
	{
		get { return (ModeFlags & 16) > 0; }
	}

	[Exposed]
	public bool IsInvasion
	{
		get { return (ModeFlags & 64) > 0; }
	}

	[Exposed]
	public bool IsFortressOpen
	{
		get { return (ModeFlags & 256) > 0; }
	}

	[Exposed]
	public bool IsTempleOpen
	{
		get { return (ModeFlags & 128) > 0; }
	}

	[Exposed]
	public bool IsTeam
	{
		get { return (ModeFlags & 1024) > 0; }
	}

	[Exposed]
	public bool IsNoHistory
	{
		get { return (ModeFlags & 512) > 0; }
	}

	[Exposed]
	public bool NoGuildMemberContribution
	{
		get { return (ModeFlags & 8388608) > 0; }
	}

	[Exposed]
	public bool IsKingdomThroneWar
	{
		get { return (ModeFlags & 67108864) > 0; }
	}

	[Exposed]
	public bool IsLastOneStanding
	{
		get { return (ModeFlags & 536870912) > 0; }
	}

	[Exposed]
	public bool EvilCityForRivalFaction
	{
		// ExtendedFlags is widened to long for the test; only bit values 2 and 4 are read here.
		get { return (ExtendedFlags & 2L) > 0L; }
	}

	[Exposed]
	public bool IsCrownWar
	{
		get { return (ExtendedFlags & 4L) > 0L; }
	}

	[Exposed]
	public bool HasRewards
	{
		get
		{
			// True only when Rewards exists and at least one of its items or ranges arrays is
			// non-empty.
			return Rewards != null
				&& (Rewards.items != null && Rewards.items.Length > 0
					|| Rewards.ranges != null && Rewards.ranges.Length > 0);
		}
	}

	//public
	public bool MatchesTeamPair(string first, string second)
	{
		// False unless the mode has the team bit and TeamGroups is set. The loop stops at the
		// first group holding both keys, and a key paired with itself matches if any group
		// contains it.
		bool found = false;
		if (IsTeam && TeamGroups != null)
		{
			for (int i = 0; i < TeamGroups.Length && !found; i++)
			{
				found = Array.IndexOf(TeamGroups[i], first) >= 0 && Array.IndexOf(TeamGroups[i], second) >= 0;
			}
		}
		return found;
	}

	//public
	public bool MatchesMemberPair(string first, string second)
	{
		// MemberKeys must be non-null, since Array.IndexOf throws on a null array. In team modes,
		// two members match only if no team group holds them both.
		bool matches = Array.IndexOf(MemberKeys, first) >= 0 && Array.IndexOf(MemberKeys, second) >= 0;
		if (matches && IsTeam)
		{
			matches = !MatchesTeamPair(first, second);
		}
		return matches;
	}

	/// <summary>
	/// True when the event covers the city and is fought over the zone given.
	/// </summary>
	public bool CoversCityInZone(string city, string zone)
	{
		// CoveredCities must be non-null; the zone is compared to ContestedCity by string
		// equality, so two nulls count as equal.
		return Array.IndexOf(CoveredCities, city) >= 0 && zone == ContestedCity;
	}

	/// <summary>
	/// True when the event covers the city and is fought over another zone than the one given.
	/// </summary>
	public bool CoversCityOutsideZone(string city, string zone)
	{
		// Same membership test as CoversCityInZone, but with the zone comparison negated.
		return Array.IndexOf(CoveredCities, city) >= 0 && zone != ContestedCity;
	}

	//public
	public RewardKind FindRewardForLevel(int level)
	{
		// Rewards must be non-null. Ranges are checked in order with inclusive bounds, and the
		// first match wins; with ranges 1-10 and 5-20, level 7 gets the first. With no match the
		// result is null.
		RewardKind reward = null;
		if (Rewards.ranges != null)
		{
			for (int i = 0; i < Rewards.ranges.Length; i++)
			{
				if (Rewards.ranges[i].minLevel <= level && level <= Rewards.ranges[i].maxLevel)
				{
					reward = Rewards.ranges[i].reward;
					break;
				}
			}
		}
		return reward;
	}
}
