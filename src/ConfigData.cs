/*
 * Holds client configuration as fields tagged with Column keys, most with built-in defaults, and
 * keeps one lazily created instance behind ConfigData.Current. Reading Current for the first time,
 * or assigning it, runs ApplySettings, which copies selected values into static settings elsewhere
 * and then calls ClientSettings.Save. Boolean properties test single bits of FeatureFlags and
 * ExtraFeatureFlags, and the static helpers look values up in tier and step tables. The file also
 * defines small request and response types, a command, and an action that opens a repair dialog.
 * The rest are UI controls and dialogs that list guild members, applicants or referred players,
 * refresh when player properties change, and show pickers that open follow-up dialogs.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using UnityEngine;
using Mineria.GUI;
using Mineria.Utils;
using Mineria.Data;
using Mineria.Network;
using Mineria;

public sealed class ConfigData
{
	/// <summary>
	/// Fields without an initializer, here and down to the static instance field, start as null or
	/// zero until a value is assigned. The array fields among them are read without null checks in
	/// this class, for example BuildingBoostMatrix in GetScaledValue.
	/// </summary>
	[Column("A")]
	public string ServerUrl;

	[Column("H")]
	public long[][] GatherSpeedTable;

	[Column("BJ")]
	public long[] TroopCapacityLimits;

	[Column("BP")]
	public float[][] BuildingBoostMatrix;

	[Column("CH")]
	public long[][] MarchTimeTable;

	[Column("CI")]
	public long[][] RallyTimeTable;

	[Column("CJ")]
	public float[] SpeedMultipliers;

	[Column("CK")]
	public long[][] ScoutTimeTable;

	[Column("CL")]
	public long[][] ReinforceTimeTable;

	[Column("CM")]
	public int FeatureFlags;

	[Column("CN")]
	public long[] ResourceTierLimits;

	[Column("CO")]
	public long[] ResourceTierRewards;

	[Column("DG")]
	public int GuildGiftLimit;

	[Column("DH")]
	public int GuildMemberLimit;

	[Column("DO")]
	public int EnergyRegenRate;

	[Column("EH")]
	public int ExpCapLevel;

	[Column("ET")]
	public int[] BoostTiers;

	[Column("FI")]
	public string[][] ItemNameTable;

	[Column("FU")]
	public int PageSizeLimit;

	[Column("FV")]
	public string PrimaryBranchName;

	[Column("FW")]
	public string SecondaryBranchName;

	[Column("GI")]
	public string ForumUrl;

	[Column("GY")]
	public int ExtraFeatureFlags;

	[Column("HL")]
	public string SupportEmail;

	[Column("HM")]
	public int MaxQueueSize;

	[Column("HN")]
	public int RetryLimit;

	[Column("HO")]
	public int TimeoutSeconds;

	[Column("HZ")]
	public string StoreRegionCode;

	[Column("IA")]
	public int MinMarchSize;

	[Column("IB")]
	public int MarchSizeLimit;

	[Column("IC")]
	public int SpeedupDurationLimit;

	[Column("IE")]
	public string ContactLink;

	[Column("IH")]
	public int MaxHeroLevel;

	[Column("II")]
	public int MaxEventSlots;

	/// <summary>
	/// This is the single shared instance behind Current. It stays null until the first read of
	/// Current or the first non-null assignment to it.
	/// </summary>
	[Exposed]
	private static ConfigData instance;

	/// <summary>
	/// The fields from here on carry defaults that apply whenever an instance is constructed. These
	/// defaults stay in effect until other values are assigned.
	/// </summary>
	[Column("B")]
	public int MaxLoginAttempts = 15;

	[Column("C")]
	public int SessionLengthSeconds = 86400;

	[Column("E")]
	public int[] NotificationDelays = new int[] {
		0,
		250,
		1000
	};

	[Column("F")]
	public float ResourceMultiplier = 1f;

	[Column("G")]
	public float IdleTimeoutSeconds = 300f;

	[Column("I")]
	public int PollIntervalSeconds = 60;

	[Column("J")]
	public int MaxChatLength = 100;

	[Column("K")]
	public int[] ChatDelayMs = new int[] {
		50,
		250,
		1000
	};

	[Column("L")]
	public int ChatRateLimit = 15;

	[Column("M")]
	public int ChatRetryCount = 3;

	[Column("N")]
	public int ReconnectDelaySeconds = 120;

	[Column("O")]
	public int BarrackQueueLimit = 15;

	[Column("P")]
	public int HospitalBatchSize = 10;

	[Column("Q")]
	public int ScoutCooldownMs = 5000;

	[Column("R")]
	public int TrainingIntervalSeconds = 60;

	[Column("S")]
	public int TroopBatchLimit = 50;

	[Column("T")]
	public int HeroSkillCap = 5;

	[Column("U")]
	public int MarchSpeedCap = 200;

	[Column("V")]
	public int DailyQuestRefreshMinutes = 720;

	[Column("W")]
	public int MaxGiftStack = 10;

	[Column("X")]
	public int HalfDaySeconds = 43200;

	[Column("Y")]
	public int FourHourSeconds = 14400;

	[Column("Z")]
	public int[] RallyWindowMinutes = new int[] {
		15,
		30,
		60
	};

	[Column("AA")]
	public float ShieldDecayRate = 0.05f;

	[Column("AB")]
	public float ShieldDurationMinutes = 360f;

	[Column("AC")]
	public float DefenseMultiplier = 1f;

	[Column("AD")]
	public float WallBonusRate = 0.1f;

	[Column("AE")]
	public int DailyRewardHours = 48;

	[Column("AF")]
	public int TitleCostGems = 1000;

	[Column("AG")]
	public float TempleBonusRate = 0.1f;

	[Column("AH")]
	public float EventMultiplier = 1f;

	[Column("AI")]
	public int MaxTitleSlots = 20;

	[Column("AJ")]
	public int EventPointCap = 100;

	[Column("AK")]
	public int BuildingSpeedLevel = 15;

	[Column("AL")]
	public int RecallCooldownSeconds = 300;

	[Column("AM")]
	public int MaxRecallTroops = 10;

	[Column("AN")]
	public int KingdomAgeSeconds = 43200;

	[Column("AO")]
	public float ResearchDiscountRate = 0.2f;

	[Column("AP")]
	public int MaxHeroSkills = 3;

	[Column("AQ")]
	public int ArmyLimitPerMarch = 500;

	[Column("AR")]
	public int MarchSlotCount = 2;

	[Column("AS")]
	public float SpeedupMultiplier = 5f;

	[Column("AT")]
	public float HospitalHealRate = 2.5f;

	[Column("AU")]
	public float BarrackBoostFactor = 3f;

	[Column("AV")]
	public float ScoutRangeLimit = 30f;

	[Column("AW")]
	public int WorldChatCooldown = 1000;

	[Column("AX")]
	public long GlobalTimerMs = 180000L;

	[Column("AY")]
	public int MaxFriendRequests = 20;

	[Column("AZ")]
	public int MaxBlockedPlayers = 20;

	[Column("BA")]
	public int MaxMailPerPage = 20;

	[Column("BB")]
	public int MailBatchSize = 200;

	[Column("BC")]
	public int RankingPageSize = 200;

	[Column("BE")]
	public float CriticalHitRate = 0.1f;

	[Column("BF")]
	public float DodgeRate = 0.2f;

	[Column("BG")]
	public int MaxRallyJoiners = 10;

	[Column("BH")]
	public int RallyCooldownSeconds = 180;

	[Column("BK")]
	public long[] DonationTiers = new long[] {
		1000L,
		10000L,
		50000L,
		100000L
	};

	[Column("BL")]
	public int MaxDonationsPerDay = 10;

	[Column("BM")]
	public float DonationBonusRate = 0.15f;

	/// <summary>
	/// String fields set from MessageFactory.LookupString are filled each time an instance is
	/// constructed, not once per type.
	/// </summary>
	[Column("BN")]
	public string ReferralLinkKey = MessageFactory.LookupString(1648978053);

	[Column("BO")]
	public int DefaultRefreshSeconds = 60;

	[Column("BQ")]
	public int ReferralRewardDuration = 86400;

	[Column("BR")]
	public int MaxReferralInvites = 20;

	[Column("BS")]
	public int ReferralTierCount = 5;

	/// <summary>
	/// The 11 entries rise from 0. If passed to FindTierIndex, a value of 0 gives 1 and a value of
	/// 150 gives 2, because 0 &lt; 0 is false and 150 &lt; 1000 is the first match.
	/// </summary>
	[Column("BT")]
	public long[] ReferralPointTiers = new long[] {
		0L,
		100L,
		1000L,
		5000L,
		10000L,
		20000L,
		50000L,
		100000L,
		200000L,
		500000L,
		1000000L
	};

	[Column("BU")]
	public int ReferralRewardTier = 4;

	[Column("BV")]
	public int ReferralBonusPoints = 50;

	[Column("BW")]
	public int ReferralBatchLimit = 5;

	[Column("BX")]
	public int ReferralPageSize = 10;

	[Column("BY")]
	public int ReferralCacheSeconds = 60;

	[Column("CC")]
	public int ReferralMinLevel = 50;

	[Column("CD")]
	public int ReferralMaxTier = 3;

	[Column("CE")]
	public int ReferralMaxReward = 2000;

	[Column("CF")]
	public int ReferralMinStep = 1;

	[Column("CG")]
	public int ReferralStepSize = 5;

	[Column("CP")]
	public float ContinentBonusCap = 40f;

	[Column("CQ")]
	public float ContinentBonusRate = 2f;

	[Column("CR")]
	public float ContinentDecayRate = 0.1f;

	[Column("CS")]
	public float ContinentMergeRate = 0.5f;

	[Column("CT")]
	public int ContinentMaxLevel = 5;

	[Column("CU")]
	public float CityUpgradeRadius = 14f;

	[Column("CV")]
	public float CityUpgradeSpeed = 5f;

	[Column("CW")]
	public float CityMaxRadius = 14f;

	[Column("CX")]
	public long[] KingdomCostTiers = new long[] {
		100000L,
		100000L,
		1000000L,
		5000000L
	};

	/// <summary>
	/// The 20 entries form four runs of five: 5, 10, 25 and 50.
	/// </summary>
	[Column("CY")]
	public long[] RewardStepTable = new long[] {
		5L,
		5L,
		5L,
		5L,
		5L,
		10L,
		10L,
		10L,
		10L,
		10L,
		25L,
		25L,
		25L,
		25L,
		25L,
		50L,
		50L,
		50L,
		50L,
		50L
	};

	/// <summary>
	/// HasElapsed reads this table through GetClampedValue. The entries rise by 25 from 120 to 570,
	/// and the last one is 600. Level 3 selects 170, and any level of 20 or above selects 600.
	/// </summary>
	[Column("CZ")]
	public long[] TravelTimeTable = new long[] {
		120L,
		145L,
		170L,
		195L,
		220L,
		245L,
		270L,
		295L,
		320L,
		345L,
		370L,
		395L,
		420L,
		445L,
		470L,
		495L,
		520L,
		545L,
		570L,
		600L
	};

	[Column("DA")]
	public int KingdomLockSeconds = 43200;

	[Column("DB")]
	public float ContinentLockSeconds = 3600f;

	[Column("DC")]
	public int ReferralQuotaPerDay = 30;

	[Column("DE")]
	public int ReferralWarnCount = 10;

	[Column("DF")]
	public int ReferralGraceSeconds = 1200;

	[Column("DI")]
	public string SupportLinkKey = MessageFactory.LookupString(1648978096);

	[Column("DJ")]
	public int AnnouncementCount = 15;

	[Column("DK")]
	public int AnnouncementIntervalSeconds = 1800;

	[Column("DL")]
	public int AnnouncementDays = 7;

	[Column("DM")]
	public int AnnouncementMaxLength = 20;

	[Column("DN")]
	public int AnnouncementTtlSeconds = 86400;

	[Column("DT")]
	public string HelpCenterKey = MessageFactory.LookupString(1648978084);

	[Column("DU")]
	public int HelpRetryDays = 7;

	[Column("DV")]
	public int HelpPageSize = 200;

	[Column("DW")]
	public int HelpCacheLimit = 100;

	[Column("DX")]
	public int HelpCacheSeconds = 3600;

	[Column("DY")]
	public int HelpRefreshSeconds = 3600;

	[Column("EA")]
	public int HelpMaxAttempts = 6;

	[Column("EB")]
	public int HelpBackoffSeconds = 7200;

	[Column("EC")]
	public int HelpMinLength = 40;

	[Column("ED")]
	public float HelpTimeoutScale = 3f;

	[Column("EF")]
	public int SeasonLengthSeconds = 259200;

	[Column("EG")]
	public int WeekLengthSeconds = 604800;

	[Column("EP")]
	public int ConnectionRetryLimit = 30;

	[Column("EQ")]
	public int ReferralMinRank = 1;

	[Column("ER")]
	public int ReferralMaxRank = 2;

	[Column("ES")]
	public string RankingKey = MessageFactory.LookupString(1648977963);

	[Column("EU")]
	public int RankingTopCount = 18;

	[Column("FH")]
	public float RankingDecayRate = 0.00025f;

	[Column("FN")]
	public int RankingRefreshSeconds = 300;

	[Column("FO")]
	public int RankingWindowHours = 12;

	[Column("FQ")]
	public int RankingTierCount = 5;

	[Column("GA")]
	public int RankingPageLimit = 200;

	[Column("GB")]
	public int RankingCacheSeconds = 1800;

	[Column("GC")]
	public int RankingRetryLimit = 30;

	[Column("GD")]
	public int RankingBatchSeconds = 900;

	[Column("GE")]
	public int RankingMaxAgeSeconds = 28800;

	[Column("GF")]
	public long[] RankingBonusTable = new long[] {
		1000L
	};

	[Column("GG")]
	public long RankingBaseScore = 100L;

	[Column("GK")]
	public int DailyResetSeconds = 86400;

	[Column("GL")]
	public int WeeklyResetSeconds = 604800;

	[Column("GM")]
	public int WeeklyRewardCount = 10;

	[Column("GN")]
	public string ShopKey = MessageFactory.LookupString(1648975341);

	[Column("GO")]
	public string GiftKey = MessageFactory.LookupString(1648939163);

	[Column("GP")]
	public float GiftRefreshMinutes = 360f;

	[Column("GQ")]
	public float GiftBatchMinutes = 10f;

	[Column("GR")]
	public float GiftRateScale = 1f;

	[Column("GS")]
	public float GiftDropScale = 1f;

	[Column("HA")]
	public int GiftSlotCount = 8;

	[Column("HB")]
	public float GiftWeightScale = 1f;

	[Column("HD")]
	public int GiftMaxTier = 3;

	/// <summary>
	/// When this key is empty, WebHelpUrl returns an empty string without calling Localization.
	/// </summary>
	[Column("HG")]
	public string WebHelpKey = string.Empty;

	[Column("HP")]
	public float LootRate = 0.4f;

	[Column("HQ")]
	public int LootWindowHours = 24;

	[Column("HR")]
	public int LootResetHours = 24;

	[Column("IK")]
	public int MailRetentionDays = 30;

	[Column("IL")]
	public int MailTtlSeconds = 86400;

	[Column("IP")]
	public int MailArchiveSeconds = 86400;

	[Column("IS")]
	public int MailMaxCount = 5000;

	/// <summary>
	/// Returns the localized text for WebHelpKey, or string.Empty when the key is null or empty, so
	/// callers never receive null from the empty-key path.
	/// </summary>
	[Exposed]
	public string WebHelpUrl
	{
		get
		{
			string result = string.Empty;

			if (!string.IsNullOrEmpty(this.WebHelpKey))
			{
				result = Localization.Get(this.WebHelpKey);
			}

			return result;
		}
	}

	/// <summary>
	/// Each flag property below masks one bit of FeatureFlags. Mask 2 is bit 1. For a single bit
	/// below 31, "&gt; 0" is the same as "bit set".
	/// </summary>
	[Exposed]
	public bool CrossKingdomArmyOperationEnabled
	{
		get
		{
			return (this.FeatureFlags & 2) > 0;
		}
	}

	[Exposed]
	public bool ShopDisabled
	{
		get
		{
			return (this.FeatureFlags & 8) > 0;
		}
	}

	/// <summary>
	/// Unlike its neighbours, this reads GuildGiftLimit rather than a flag bit. It is true for any
	/// limit above zero and false for zero or a negative limit.
	/// </summary>
	[Exposed]
	public bool GuildGiftDisabled
	{
		get
		{
			return this.GuildGiftLimit > 0;
		}
	}

	[Exposed]
	public bool WorldChatEnabled
	{
		get
		{
			return (this.FeatureFlags & 32) > 0;
		}
	}

	[Exposed]
	public bool DisableDailyQuest
	{
		get
		{
			return (this.FeatureFlags & 64) > 0;
		}
	}

	[Exposed]
	public bool EnableMultiAccount
	{
		get
		{
			return (this.FeatureFlags & 128) > 0;
		}
	}

	[Exposed]
	public bool UseLegacyRatingUI
	{
		get
		{
			return (this.FeatureFlags & 256) > 0;
		}
	}

	[Exposed]
	public bool DisableBarrackBoost
	{
		get
		{
			return (this.FeatureFlags & 512) > 0;
		}
	}

	[Exposed]
	public bool DisableTranslation
	{
		get
		{
			return (this.FeatureFlags & 1024) > 0;
		}
	}

	/// <summary>
	/// This and the next three properties are inverted: they return true while their bit (12, 13,
	/// 14 or 15) is clear. A FeatureFlags of 0 therefore makes all four true.
	/// </summary>
	[Exposed]
	public bool EnableHero
	{
		get
		{
			return (this.FeatureFlags & 4096) == 0;
		}
	}

	[Exposed]
	public bool EnableEvent
	{
		get
		{
			return (this.FeatureFlags & 8192) == 0;
		}
	}

	[Exposed]
	public bool EnableTitle
	{
		get
		{
			return (this.FeatureFlags & 16384) == 0;
		}
	}

	[Exposed]
	public bool EnableBuildingHealthBuffFix
	{
		get
		{
			return (this.FeatureFlags & 32768) == 0;
		}
	}

	[Exposed]
	public bool ShowFullMarchLine
	{
		get
		{
			return (this.FeatureFlags & 65536) > 0;
		}
	}

	[Exposed]
	public bool NoShieldNearTempleInKvK
	{
		get
		{
			return (this.FeatureFlags & 131072) > 0;
		}
	}

	[Exposed]
	public bool NoEnergyCapOnHospital
	{
		get
		{
			return (this.FeatureFlags & 262144) > 0;
		}
	}

	[Exposed]
	public bool NoEnergyCapOnBarrack
	{
		get
		{
			return (this.FeatureFlags & 1048576) > 0;
		}
	}

	[Exposed]
	public bool ShowRivalKingdomRegionAsRed
	{
		get
		{
			return (this.FeatureFlags & 2097152) > 0;
		}
	}

	/// <summary>
	/// True when either DisableTranslation (bit 10) or bit 22 is set. Setting bit 10 alone turns
	/// off both translation properties.
	/// </summary>
	[Exposed]
	public bool DisableChatTranslation
	{
		get
		{
			return (this.DisableTranslation || ((this.FeatureFlags & 4194304) > 0));
		}
	}

	[Exposed]
	public bool EnableCityLevelAsReferralCodeCap
	{
		get
		{
			return (this.FeatureFlags & 8388608) > 0;
		}
	}

	/// <summary>
	/// Inverted like EnableHero: this is true while bit 24 is clear.
	/// </summary>
	[Exposed]
	public bool EnableHelpshiftContactUs
	{
		get
		{
			return (this.FeatureFlags & 16777216) == 0;
		}
	}

	[Exposed]
	public bool EnableZendeskSupport
	{
		get
		{
			return (this.FeatureFlags & 33554432) > 0;
		}
	}

	[Exposed]
	public bool EnableTroopBoostDynamicCost
	{
		get
		{
			return (this.FeatureFlags & 67108864) > 0;
		}
	}

	/// <summary>
	/// The int is widened to long before masking with bit 31, and sign extension keeps that bit.
	/// The property is therefore true exactly when FeatureFlags is negative.
	/// </summary>
	[Exposed]
	public bool HideKingdomAge
	{
		get
		{
			return (this.FeatureFlags & 2147483648L) > 0L;
		}
	}

	/// <summary>
	/// Masks bit 2 of ExtraFeatureFlags. The following properties use bits 5, 8 and 9 of the same
	/// field.
	/// </summary>
	[Exposed]
	public bool EnableBuildingAlmighty
	{
		get
		{
			return (this.ExtraFeatureFlags & 4) > 0;
		}
	}

	[Exposed]
	public bool EnableDailyDeals
	{
		get
		{
			return (this.ExtraFeatureFlags & 32) > 0;
		}
	}

	[Exposed]
	public bool EnableGlobalLeaderboard
	{
		get
		{
			return (this.ExtraFeatureFlags & 256) > 0;
		}
	}

	[Exposed]
	public bool EnableKingHistory
	{
		get
		{
			return (this.ExtraFeatureFlags & 512) > 0;
		}
	}

	/// <summary>
	/// Scans from the start and returns the index of the first tier greater than value, or
	/// tiers.Length if there is none. For ascending tiers this is the count of tiers at or below
	/// value. With {1000, 10000, 50000, 100000}, a value of 20000 gives 2, a value of 500 gives 0,
	/// and a value of 200000 gives 4. An empty array gives 0.
	/// </summary>
	public static int FindTierIndex(long[] tiers, long value)
	{
		int index = 0;

		for (; index < tiers.Length; index++)
		{
			if (value < tiers[index])
			{
				break;
			}
		}

		return index;
	}

	/// <summary>
	/// Treats level as 1-based and clamps it into 1..Length before subtracting one. With 20 values,
	/// level 0 or -3 reads index 0 and level 25 reads index 19. An empty array yields index -1 and
	/// throws IndexOutOfRangeException.
	/// </summary>
	public static long GetClampedValue(long[] values, int level)
	{
		return values[Math.Min(Math.Max(level, 1), values.Length) - 1];
	}

	/// <summary>
	/// Each row is read as [start, step]. The loop stops at the first row whose start exceeds
	/// value, and the row before it is used. This is the last row starting at or below value, or
	/// row 0 when value is below every start.
	/// </summary>
	public static long InterpolateTable(long[][] table, long value)
	{
		int index = 0;

		for (; index < table.Length; index++)
		{
			if (table[index][0] > value)
			{
				break;
			}
		}

		// Math.Max keeps index at 0 when the loop breaks on the first row. An empty table leaves
		// index 0 as well, so the lookup on the next line throws.
		index = Math.Max(0, index - 1);
		// Snaps value to the nearest multiple of step counted from start. With rows {0, 10} and
		// {100, 50} and a value of 137: (137-100)/50 = 0.74, which rounds to 1, giving 150.
		// Math.Round rounds midpoints to even, so a ratio of 0.5 becomes 0 and 1.5 becomes 2.
		return (table[index][0] + table[index][1] * (long)(Math.Round((float)(value - table[index][0]) / (float)table[index][1])));
	}

	/// <summary>
	/// Compares the seconds since the given time, measured with ServerClock.GetTime, against the
	/// TravelTimeTable entry for level. For level 1 it is true once 120 or more seconds have
	/// passed.
	/// </summary>
	public bool HasElapsed(DateTime since, int level)
	{
		return (ServerClock.GetTime() - since).TotalSeconds >= ConfigData.GetClampedValue(this.TravelTimeTable, level);
	}

	/// <summary>
	/// Returns DefaultRefreshSeconds scaled by one BuildingBoostMatrix cell, truncated toward zero
	/// by the int cast. With the default 60 and a cell of 1.5, the result is 90. A row or column
	/// outside the matrix returns the unscaled 60. The bounds check reads
	/// BuildingBoostMatrix.Length, so the matrix must be assigned.
	/// </summary>
	public int GetScaledValue(int row, int column)
	{
		int result = this.DefaultRefreshSeconds;

		if (0 <= row && row < this.BuildingBoostMatrix.Length && 0 <= column && column < this.BuildingBoostMatrix[row].Length)
		{
			result = (int)(this.DefaultRefreshSeconds * this.BuildingBoostMatrix[row][column]);
		}

		return result;
	}

	[Exposed]
	public static ConfigData Current
	{
		get
		{
			// If ScreenInfo.jim returns null, instance stays null, ApplySettings does nothing, and
			// the next read tries again.
			if (ConfigData.instance == null)
			{
				// The getter uses the same looked-up key that the setter passes to ScreenInfo.jij.
				ConfigData.instance = ScreenInfo.jim<ConfigData>(MessageFactory.LookupString(1648978902));
				ConfigData.ApplySettings();
			}

			return ConfigData.instance;
		}

		set
		{
			// Null assignments are ignored entirely, so the existing instance and the applied
			// settings stay as they were.
			if (value != null)
			{
				// The instance must be stored before ApplySettings runs, because ApplySettings
				// reads only ConfigData.instance and not the assigned value.
				ConfigData.instance = value;
				ScreenInfo.jij<ConfigData>(ConfigData.instance, MessageFactory.LookupString(1648978902));
				ConfigData.ApplySettings();
			}
		}
	}

	/// <summary>
	/// Pushes values from the current instance into static settings and then saves ClientSettings.
	/// It runs after each load and after each non-null assignment, so those statics track the
	/// latest instance.
	/// </summary>
	private static void ApplySettings()
	{
		if (ConfigData.instance != null)
		{
			// The base cell size of 0.15 is scaled by ResourceMultiplier: 0.15 with the default of
			// 1, and 0.3 with a value of 2.
			CoordinateHelper.CellWorldSize = 0.15f * ConfigData.instance.ResourceMultiplier;
			Mineria.HumanInput.TouchGestureListener.IdleThreshold = ConfigData.instance.IdleTimeoutSeconds;
			// PropertyChange.RetryLimit receives ConnectionRetryLimit (default 30), not this
			// class's own RetryLimit field.
			PropertyChange.RetryLimit = ConfigData.instance.ConnectionRetryLimit;
			PropertyChange.PollIntervalSeconds = ConfigData.instance.PollIntervalSeconds;
			PropertyChange.ReconnectDelaySeconds = ConfigData.instance.ReconnectDelaySeconds;
			PropertyChange.WorldChatCooldown = ConfigData.instance.WorldChatCooldown;
			ClientSettings.Save();
		}
	}
}

/// <summary>
/// A request carrying one integer field, RequestFlags.
/// </summary>
public sealed class FlagRequest : Mineria.Network.BaseRequest
{
	[Column("A")]
	public int RequestFlags;
}

/// <summary>
/// A response carrying a message string and an array of GuildHelpService entries.
/// </summary>
public sealed class GuildListResponse : Mineria.Network.BaseResponse
{
	[Column("A")]
	public string ErrorMessage;

	[Column("B")]
	public GuildHelpService[] GuildEntries;
}

/// <summary>
/// A command typed on BaseRequest and ServerTimeResponse.
/// </summary>
public sealed class GuildRequestHandler : CommandBase<Mineria.Network.BaseRequest, ServerTimeResponse>
{
	/// <summary>
	/// Passes 0 and a looked-up key to the base command, then disables automatic retry and makes
	/// the command blocking.
	/// </summary>
	public GuildRequestHandler() : base(0, MessageFactory.LookupString(1648956513))
	{
		this.SetAutoRetry(false);
		this.SetBlocking(true);
	}
}

/// <summary>
/// An action whose availability depends on the selected building and city. Executing it opens the
/// repair-all dialog.
/// </summary>
public sealed class RepairDefenseTask : ActionControlBase
{
	public RepairDefenseTask(GameObject region, DialogContext context) : base(MessageFactory.LookupString(1648889566), region, context)
	{
	}

	protected override bool IsAvailable()
	{
		// The prompt is offered only for an existing defence building in state 1, while GetCity().ijo
		// is 0, and with health below its maximum.
		return (this.GetBuilding() != null && this.GetBuilding().State == Structure.StructureState.Complete && this.GetBuilding().Info.IsDefense && this.GetCity().ijo == SlotInfo.CityMode.Own && this.GetBuilding().Health < this.GetBuilding().Info.Model.Health);
	}

	protected override void Execute()
	{
		// Opens the repair-all dialog for the current city on Menu.LightDismissLayer and attaches
		// it to the menu.
		Menu.Attach(BuildingDialog.CreateRepairAllDialog(this.GetCity(), Menu.LightDismissLayer));
	}
}

public sealed partial class GuildSelectionControl : UIControl
{
	/// <summary>
	/// Holds the owning dialog cast with "as", so it is null when the dialog passed in is another
	/// type. It is handed to the profile popups opened on selection.
	/// </summary>
	private ServiceHub.GUI.Dialog.GuildDialog guildDialog;

	private VirtualizedListView listView;

	private UILabel headerLabel;

	private UILabel noResultLabel;

	private UISprite loadingSprite;

	/// <summary>
	/// Fixed at construction. It decides the row factory, the request sent, the property that
	/// triggers a refresh, and the header and empty-list texts.
	/// </summary>
	private GuildSelectionControl.GuildListMode mode;

	private ObservableList<PlayerState> members;

	/// <summary>
	/// Subscribes to the current guild's PropertyChanged here, and _DisposeInternal removes that
	/// subscription. The handler holds this control until it is disposed.
	/// </summary>
	public GuildSelectionControl(GameObject root, UIDialog dialog, GuildSelectionControl.GuildListMode listMode) : base(MessageFactory.LookupString(1648897685), root)
	{
		this.guildDialog = dialog as ServiceHub.GUI.Dialog.GuildDialog;
		PlayerState.Current.CurrentGuild.PropertyChanged += this.OnGuildPropertyChanged;
		var size = ScreenInfo.GetSize();
		var content = this.UIObject.GetChild<UIWidget>(MessageFactory.LookupString(1648918057));
		// The content width is the screen width minus 580, so 1280 gives 700. The y offset for a
		// height of 768 is (768-128)/2-156 = 164.
		content.width = (int)(size.x - 580f);
		content.transform.localPosition = new Vector3(0f, ((size.y - 128f) / 2f) - 156f, 0f);
		this.mode = listMode;
		this.members = new ObservableList<PlayerState>();
		this.listView = this.UIObject.GetChild<VirtualizedListView>(MessageFactory.LookupString(1648886767), MessageFactory.LookupString(1648918057));

		// A mode other than Member or Application leaves listView.Factory unset.
		switch (this.mode)
		{
			case GuildListMode.Member:
				this.listView.Factory = new ItemFactory(this.OnMemberSelected);
				break;
			case GuildListMode.Application:
				this.listView.Factory = new ItemFactory(this.OnApplicationSelected);
				break;
		}

		// The list view is bound to the members list, so ShowPlayers updates the rows by changing
		// that list.
		this.listView.Data = this.members;
		this.loadingSprite = this.listView.GetChild<UISprite>(MessageFactory.LookupString(1648886668));
		this.noResultLabel = this.listView.GetChild<UILabel>(MessageFactory.LookupString(1648896866));
		this.headerLabel = this.UIObject.GetChild<UILabel>(MessageFactory.LookupString(1648894379), MessageFactory.LookupString(1648886201));
		this.Refresh();
	}

	/// <summary>
	/// Only the property name tied to the current mode triggers a refresh, so member-list changes
	/// do not reload the applicant view and applicant changes do not reload the member view.
	/// </summary>
	private void OnGuildPropertyChanged(object sender, PropertyChangedEventArgs args)
	{
		var names = new PropertyNameCollection(args);

		switch (this.mode)
		{
			case GuildListMode.Member:
				if (names.Contains(MessageFactory.LookupString(1648897715)))
				{
					this.Refresh();
				}

				break;
			case GuildListMode.Application:
				if (names.Contains(MessageFactory.LookupString(1648897700)))
				{
					this.Refresh();
				}

				break;
		}
	}

	/// <summary>
	/// Sets the header, then sends the request for the current guild ID. The reply arrives later
	/// through the callback, which calls ShowPlayers.
	/// </summary>
	private void Refresh()
	{
		switch (this.mode)
		{
			case GuildListMode.Member:
				this.headerLabel.text = Localization.Get(MessageFactory.LookupString(1648897626));
				new GuildInfoRequest().Send(new AlphaRecord()
				{
					Key = PlayerState.Current.GuildInfo.GuildID
				}).SetCallback(this.OnMembersReceived);

				break;
			case GuildListMode.Application:
				this.headerLabel.text = Localization.Get(MessageFactory.LookupString(1648897653));
				new GuildMemberRequest2().Send(new AlphaRecord()
				{
					Key = PlayerState.Current.GuildInfo.GuildID
				}).SetCallback(this.OnApplicationsReceived);

				break;
		}
	}

	protected override void _DisposeInternal()
	{
		PlayerState.Current.CurrentGuild.PropertyChanged -= this.OnGuildPropertyChanged;
		PrefabUtils.ReleaseObject(ref this.listView);
		base._DisposeInternal();
	}

	/// <summary>
	/// Marks the tapped player as selected and clears IsSelected on every other entry, so at most
	/// one row stays selected. It then opens the member profile popup.
	/// </summary>
	private void OnMemberSelected(ListItemContext item)
	{
		var player = item.Data as PlayerState;

		if (player != null)
		{
			player.IsSelected = true;

			for (var i = 0; i < this.members.Count; i++)
			{
				if (this.members[i].IsSelected && !object.ReferenceEquals(this.members[i], player))
				{
					this.members[i].IsSelected = false;
				}
			}
		}

		// Converts the row's world position to screen pixels and divides by the pixels-per-unit
		// value. The popup rect is centred on the row, and width / 2 is integer division, so a
		// width of 101 gives an offset of 50.
		var point = UICamera.current.GetComponent<Camera>().WorldToScreenPoint(item.UIObject.transform.position) / ScreenInfo.GetPixelsPerUnit();
		GuildMemberProfile.Open(new Rect(point.x - (item.Item.width / 2), point.y - (item.Item.height / 2), item.Item.width, item.Item.height), item.Data as PlayerState, this.guildDialog);
	}

	/// <summary>
	/// Same selection and positioning steps as OnMemberSelected, but it opens the applicant profile
	/// instead.
	/// </summary>
	private void OnApplicationSelected(ListItemContext item)
	{
		var player = item.Data as PlayerState;

		if (player != null)
		{
			player.IsSelected = true;

			for (var i = 0; i < this.members.Count; i++)
			{
				if (this.members[i].IsSelected && !object.ReferenceEquals(this.members[i], player))
				{
					this.members[i].IsSelected = false;
				}
			}
		}

		var point = UICamera.current.GetComponent<Camera>().WorldToScreenPoint(item.UIObject.transform.position) / ScreenInfo.GetPixelsPerUnit();
		GuildApplicantProfile.Open(new Rect(point.x - (item.Item.width / 2), point.y - (item.Item.height / 2), item.Item.width, item.Item.height), item.Data as PlayerState, this.guildDialog);
	}

	private void ShowPlayers(PlayerState[] players)
	{
		// Request callbacks can arrive after disposal, and this check drops them without touching
		// released widgets.
		if (!this._isDisposed)
		{
			this.loadingSprite.gameObject.SetActive(false);
			// Clears the list before adding the new players, so a refresh replaces the rows rather
			// than appending to them.
			this.members.Clear();
			this.members.AddRange(players);

			// An empty reply shows the mode-specific "no result" text. Any other count hides that
			// label.
			if (players.Length == 0)
			{
				this.noResultLabel.gameObject.SetActive(true);

				switch (this.mode)
				{
					case GuildListMode.Member:
						this.noResultLabel.text = Localization.Get(MessageFactory.LookupString(1648897555));
						break;
					case GuildListMode.Application:
						this.noResultLabel.text = Localization.Get(MessageFactory.LookupString(1648897548));
						break;
				}
			}
			else
			{
				this.noResultLabel.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Only successful responses update the list. On failure the loading sprite stays visible.
	/// </summary>
	private void OnMembersReceived(BetaRecord response, PropertyChange info)
	{
		if (BaseResponse.SUCCESS(response))
		{
			this.ShowPlayers(response.Players);
		}
	}

	private void OnApplicationsReceived(BetaRecord response, PropertyChange info)
	{
		if (BaseResponse.SUCCESS(response))
		{
			this.ShowPlayers(response.Players);
		}
	}
}

internal sealed partial class ReferralRewardsControl : UIControl
{
	private VirtualizedListView listView;

	private UISprite loadingSprite;

	private UILabel noResultLabel;

	private UILabel titleLabel;

	/// <summary>
	/// The list bound to the list view. ShowReferrals replaces its contents, and
	/// OnPlayerPropertyChanged may empty it for a deferred restore.
	/// </summary>
	private ObservableList<PlayerState> referrals;

	/// <summary>
	/// The comparison delegate is cached here once, the first time ShowReferrals sorts.
	/// </summary>
	private static Comparison<PlayerState> sortComparison;

	/// <summary>
	/// Subscribers added through RegisterSelection are called after each row selection. The event
	/// is disposed in _DisposeInternal.
	/// </summary>
	private DisposableEvent selectionEvent = new DisposableEvent();

	public ReferralRewardsControl(GameObject root) : base(MessageFactory.LookupString(1648941471), root)
	{
		var size = ScreenInfo.GetSize();
		var content = this.UIObject.GetChild<UIWidget>(MessageFactory.LookupString(1648918057));
		content.width = (int)(size.x - 580f);
		// Places the content at half the screen height minus 740. A height of 1536 gives 28.
		content.transform.localPosition = new Vector3(0f, (size.y / 2f) - 120f - 500f - 120f, 0f);
		this.referrals = new ObservableList<PlayerState>();
		this.listView = this.UIObject.GetChild<VirtualizedListView>(MessageFactory.LookupString(1648886767), MessageFactory.LookupString(1648918057));
		this.listView.Factory = new ReferredPlayerRowFactory(this.OnItemSelected);
		this.listView.Data = this.referrals;
		this.titleLabel = this.UIObject.GetChild<UILabel>(MessageFactory.LookupString(1648886767), MessageFactory.LookupString(1648894379), MessageFactory.LookupString(1648886201));
		this.loadingSprite = this.listView.GetChild<UISprite>(MessageFactory.LookupString(1648886668));
		this.noResultLabel = this.listView.GetChild<UILabel>(MessageFactory.LookupString(1648896866));
		// Starts with the loading indicator shown and the "no result" label hidden until
		// ShowReferrals runs.
		this.loadingSprite.gameObject.SetActive(true);
		this.noResultLabel.gameObject.SetActive(false);
		this.UIObject.GetChild<UILabel>(MessageFactory.LookupString(1648886767), MessageFactory.LookupString(1648935475), MessageFactory.LookupString(1648892232)).text = TimeFormatter.Format(MessageFactory.LookupString(1648941500), new object[] { ConfigData.Current.ReferralQuotaPerDay });
		this.titleLabel.text = Localization.Get(MessageFactory.LookupString(1648941377));
		// Both sources share one handler, and _DisposeInternal removes both subscriptions.
		PlayerState.Current.PropertyChanged += this.OnPlayerPropertyChanged;
		PlayerState.Current.Gifts.PropertyChanged += this.OnPlayerPropertyChanged;
		// Fills the counters immediately, then requests the referral list. The list arrives
		// asynchronously in OnReferralsReceived.
		this.UpdateStats();
		this.RequestReferrals();
	}

	public void RegisterSelection(Callback<ListItemEvent> handler)
	{
		this.selectionEvent.Register(handler);
	}

	public void UnregisterSelection(Callback<ListItemEvent> handler)
	{
		this.selectionEvent.Unregister(handler);
	}

	/// <summary>
	/// Writes the referred-user count against ReferralQuotaPerDay (default 30) and the formatted
	/// referral point total.
	/// </summary>
	private void UpdateStats()
	{
		this.UIObject.GetChild<UILabel>(MessageFactory.LookupString(1648935475), MessageFactory.LookupString(1648941430), MessageFactory.LookupString(1648896981)).text = TimeFormatter.Format(MessageFactory.LookupString(1648941412), new object[] { PlayerState.Current.ReferredUserCount, ConfigData.Current.ReferralQuotaPerDay });
		this.UIObject.GetChild<UILabel>(MessageFactory.LookupString(1648935475), MessageFactory.LookupString(1648895549), MessageFactory.LookupString(1648896981)).text = PlayerState.Current.Gifts.ReferralPoints.ToString(MessageFactory.LookupString(1648886847));
	}

	/// <summary>
	/// The three checks are independent, so a single change event can reload the list, schedule a
	/// restore, and update the counters together.
	/// </summary>
	private void OnPlayerPropertyChanged(object sender, PropertyChangedEventArgs args)
	{
		if (!this.IsDisposed)
		{
			var names = new PropertyNameCollection(args);

			if (names.Contains(MessageFactory.LookupString(1648941322)))
			{
				this.RequestReferrals();
			}

			if (names.Contains(MessageFactory.LookupString(1648940960)))
			{
				// The current rows are copied into SortArgs together with this control, and the
				// list is emptied at once. SortArgs.Restore then runs later through
				// UpdateManager.BeginInvoke.
				var sortArgs = new ReferralRewardsControl.SortArgs();
				sortArgs.owner = this;
				sortArgs.Items = this.referrals.ToArray();
				this.referrals.Clear();
				UpdateManager.BeginInvoke(sortArgs.Restore);
			}

			if (names.Contains(MessageFactory.LookupString(1648902138), MessageFactory.LookupString(1648941374)))
			{
				this.UpdateStats();
			}
		}
	}

	private void RequestReferrals()
	{
		new ReferredPlayersCommand().Send(new BuildRequest()).SetCallback(this.OnReferralsReceived);
	}

	protected override void _DisposeInternal()
	{
		this.selectionEvent.Dispose();
		PlayerState.Current.PropertyChanged -= this.OnPlayerPropertyChanged;
		PlayerState.Current.Gifts.PropertyChanged -= this.OnPlayerPropertyChanged;
		PrefabUtils.ReleaseObject(ref this.listView);
		base._DisposeInternal();
	}

	/// <summary>
	/// Keeps at most one referral selected, then forwards the event to the handlers registered
	/// through RegisterSelection.
	/// </summary>
	private void OnItemSelected(ListItemEvent item)
	{
		var player = item.Data as PlayerState;

		if (player != null)
		{
			player.IsSelected = true;

			for (var i = 0; i < this.referrals.Count; i++)
			{
				if (this.referrals[i].IsSelected && !object.ReferenceEquals(this.referrals[i], player))
				{
					this.referrals[i].IsSelected = false;
				}
			}
		}

		this.selectionEvent.Invoke(item);
	}

	/// <summary>
	/// Ignores replies that arrive after disposal, then rebuilds the list from the response array.
	/// </summary>
	private void ShowReferrals(PlayerState[] players)
	{
		if (!this._isDisposed)
		{
			this.loadingSprite.gameObject.SetActive(false);
			this.referrals.Clear();

			for (var i = 0; i < players.Length; i++)
			{
				// Copies the first reward's gkf into the player so the sort can use it. Players
				// with no rewards keep their existing ReferredTime.
				var rewards = PlayerState.Current.Gifts.GetPlayerGifts(players[i].PlayerId);

				if (rewards != null && rewards.Length > 0)
				{
					players[i].ReferredTime = rewards[0].gkf;
				}
			}

			// Sorts the response array in place before it is added to the list. The comparison
			// delegate is created once and cached in a static field. Array.Sort is not stable, so
			// entries with equal ReferredTime have no fixed order.
			Array.Sort<PlayerState>(players, ReferralRewardsControl.sortComparison ?? (ReferralRewardsControl.sortComparison = new Comparison<PlayerState>(CompareByReferDate)));
			this.referrals.AddRange(players);

			if (players.Length == 0)
			{
				this.noResultLabel.gameObject.SetActive(true);
				this.noResultLabel.text = Localization.Get(MessageFactory.LookupString(1648901427));
			}
			else
			{
				this.noResultLabel.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Only successful responses are shown. A failed reply leaves the loading sprite visible.
	/// </summary>
	private void OnReferralsReceived(BuildResponse response, PropertyChange info)
	{
		if (BaseResponse.SUCCESS(response))
		{
			this.ShowReferrals(response.dde);
		}
	}

	/// <summary>
	/// Arguments are compared in reverse, which orders by descending ReferredTime.
	/// </summary>
	private static int CompareByReferDate(PlayerState first, PlayerState second)
	{
		return second.ReferredTime.CompareTo(first.ReferredTime);
	}

	private sealed partial class SortArgs
	{
		internal PlayerState[] Items;

		internal ReferralRewardsControl owner;
	}
}

public sealed partial class ReferralInfoDialog : TitledConfirmDialog
{
	/// <summary>
	/// Sets the title, shows the confirm button, and routes its click to OnConfirmClicked.
	/// </summary>
	private void Initialize()
	{
		this.SetTitle(Localization.Get(MessageFactory.LookupString(1648918548)));
		this.confirmButton.gameObject.SetActive(true);
		MineriaExtensions.GetEventListener(this.confirmButton).onClick = this.OnConfirmClicked;
	}

	/// <summary>
	/// Creates the dialog under the shared dialog root and initializes it before returning it, so
	/// callers receive a ready dialog.
	/// </summary>
	public static ReferralInfoDialog Open()
	{
		var dialog = UIDialog.CreateDialog<ReferralInfoDialog>(DialogHelper.GetRootObject(), MessageFactory.LookupString(1648918576));
		dialog.Initialize();
		return dialog;
	}

	/// <summary>
	/// Closes this dialog and opens ItemListDialog3 with a null reward kind. It then sends the
	/// claim request for PlayerState.Current.Continent.cco.eyt, and the reply goes to
	/// context.OnClaimReply.
	/// </summary>
	private void OnConfirmClicked(GameObject sender)
	{
		var context = new ClickContext();
		this.CloseDialog();
		// The new dialog is stored in the context before the request is sent, so the reply
		// callback can reach it.
		context.target = ItemListDialog3.Open((RewardKind)null);
		var command = new ClaimContinentRewardCommand();
		var request = new BuildRequest();
		request.SetValue(PlayerState.Current.Continent.cco.eyt);
		command.Send(request).SetCallback(context.OnClaimReply);
	}

	private sealed partial class ClickContext
	{
		internal ItemListDialog3 target;
	}
}

public sealed partial class ListPickerDialog : ButtonDialog
{
	/// <summary>
	/// Builds at most five buttons, one per location in list order. Any further locations are
	/// ignored, and an empty list produces no buttons. The dialog uses a light-dismiss background
	/// and no full-screen effect.
	/// </summary>
	protected void _InitializeDialog(Rect area, List<MapLocationLink> locations)
	{
		this._backgroundMode = UIDialog.BackgroundMode.LightDismiss;
		this._fullScreenEffect = UIDialog.FullScreenEffect.Disabled;
		this.SetTitle(Localization.Get(MessageFactory.LookupString(1648886014)));
		var entries = new List<ButtonDialog.ButtonEntry>();

		for (var i = 0; i < Math.Min(5, locations.Count); i++)
		{
			// A new context is created for each iteration, so each button's click and setup
			// callbacks are bound to their own location.
			var context = new ListPickerDialog.ItemContext();
			context.item = locations[i];
			entries.Add(new ButtonDialog.ButtonEntry
			{
				TextKey = MessageFactory.LookupString(1648919238),
				Clicked = context.JumpToLocation,
				Setup = context.LabelButton
			});
		}

		this.PlaceButtons(area, ButtonDialog.CreateButtons(this.DialogObject, entries.ToArray()), 16f, 12f, 20f, 6f, ButtonDialog.ButtonLayout.TopCenter);
	}

	/// <summary>
	/// Passes the area and location list along with the dialog key to UIDialog.CreateDialog.
	/// </summary>
	public static ListPickerDialog Show(Rect area, List<MapLocationLink> locations)
	{
		return UIDialog.CreateDialog<ListPickerDialog>(DialogHelper.GetRootObject(), MessageFactory.LookupString(1648885934), area, locations);
	}

	private sealed partial class ItemContext
	{
		internal MapLocationLink item;
	}
}

/// <summary>
/// Wraps one Fix64Point as an IPositioned. The position is set in the constructor and has no
/// setter.
/// </summary>
public sealed class MapPositionNode : IPositioned
{
	private Fix64Point position;

	public MapPositionNode(Fix64Point position)
	{
		this.position = position;
	}

	public Fix64Point Position
	{
		get
		{
			return this.position;
		}
	}
}
