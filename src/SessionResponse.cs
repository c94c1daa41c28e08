/*
 * Gathers many account, shop, social, event, ranking and configuration sections into one
 * `BaseResponse` subclass, with each field tied to a column key. The keys run A–M, O–Z, AA–AE and
 * ZZ, and N has no field. Most fields hold nested section types, while `ErrorCode`, `Flags`,
 * `ServerMessage` and `Revision` hold plain values.
 */
using Mineria.Network;
using System;

public sealed class SessionResponse : BaseResponse
{
    /// <summary>
    /// `ErrorCode` starts at -8 rather than 0, so a new instance reports -8 until the field is
    /// assigned.
    /// </summary>
    [Column("AA")]
    public int ErrorCode = -8;
    [Column("A")]
    public AccountInfo Account;
    [Column("B")]
    public ShopState Shop;
    [Column("C")]
    public ChestList Chests;
    [Column("D")]
    public BundleOffer Bundles;
    [Column("E")]
    public GiftTable Gifts;
    [Column("F")]
    public SeasonPass Season;
    [Column("G")]
    public CurrencyList Currencies;
    [Column("H")]
    public EventSchedule Events;
    [Column("I")]
    public RewardTable Rewards;
    [Column("J")]
    public PlayerStats Stats;
    [Column("K")]
    public MatchHistory Matches;
    [Column("L")]
    public AchievementList Achievements;
    [Column("M")]
    public FriendList Friends;
    [Column("O")]
    public NotificationList Notices;
    [Column("P")]
    public GuildData GuildInfo;
    /// <summary>
    /// `Flags` stays null until assigned, and no length is enforced here.
    /// </summary>
    [Column("Q")]
    public int[] Flags;
    [Column("R")]
    public Leaderboard Ranking;
    [Column("S")]
    public ConfigData Config;
    [Column("T")]
    public Promotions Promos;
    [Column("U")]
    public string ServerMessage;
    [Column("V")]
    public int Revision;
    [Column("W")]
    public DailyDeals Daily;
    [Column("X")]
    public WeeklyDeals Weekly;
    [Column("Y")]
    public TournamentData Tournament;
    [Column("Z")]
    public Banners Banner;
    [Column("AB")]
    public Maintenance Downtime;
    [Column("AC")]
    public Rankings Standings;
    [Column("AD")]
    public SeasonData SeasonList;
    [Column("AE")]
    public Mailbox Mail;
    [Column("ZZ")]
    public ClientVersion VersionInfo;

    public SessionResponse() { }
}
