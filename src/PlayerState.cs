using System;

/// <summary>
/// The logged-in player, kept in Current; its other members come with the jobs that use them.
/// </summary>
public sealed class PlayerState : Mineria.Data.ObservableEntity, IGridSource
{
    /// <summary>The player's id on the server.</summary>
    [Column("A")]
    public string PlayerId;

    /// <summary>The id that replaces PlayerId once the server tombstoned the player (IsTombstone).</summary>
    [Column("B")]
    public string ReplacementId;

    [Column("C")]
    public bool IsTombstone;

    [Column("D")]
    public string Name;

    [Column("E")]
    public int Faction;

    [Column("F")]
    public Continent Continent;

    [Column("G")]
    public SlotInfo MainCity;

    [Column("H")]
    public ReportData Report = new ReportData();

    public Hero MainHero;

    /// <summary>The troops saved at each training-station tier; null where none are.</summary>
    public ServiceHub.Model.Troop[][] TierTroops = new ServiceHub.Model.Troop[3][];

    /// <summary>A troop kind at a level, from the troop table.</summary>
    public GridCell GetCell(int type, int level)
    {
        return CurrencyList.Current.GetTroop(type, level);
    }

    public ServiceHub.Model.Troop[] GetTierTroops(int tier)
    {
        return TierTroops[tier];
    }

    /// <summary>The player's bonuses in thousandths, by bonus id.</summary>
    [Column("BN")]
    public int[] Bonus;

    public bool IsGuildHelpAvailable
    {
        get { return GuildInfo != null; }
    }

    /// <summary>The player's number, as lords and guild members name them.</summary>
    public long lid;

    /// <summary>The player's guild; null outside one.</summary>
    public GuildInfo GuildInfo;

    /// <summary>The player's coat of arms, packed (CoatOfArms.Pack); the device keeps it (MainScene), and a refresh leaves it.</summary>
    public int CoA;

    /// <summary>The items the player holds.</summary>
    public System.Collections.Generic.List<ServiceHub.Model.Item> cpm = new System.Collections.Generic.List<ServiceHub.Model.Item>();

    /// <summary>The marks, starred reports and starred mails bought beyond the free ones (bookmark prices double with them).</summary>
    public int TotalExtraMarks, TotalExtraStarredReports, TotalExtraStarredMails;

    /// <summary>Whether the gold shop is closed to the player.</summary>
    public bool ShopDisabled;

    /// <summary>Whether the player pays outside the app store, at the game's own prices.</summary>
    public bool IsPayPalEnabled;

    public ServiceHub.Model.Item GetItemInfoById(int type) { return cpm.Find(item => item.Type == type); }

    /// <summary>How many items of the type the player holds.</summary>
    public int GetItemCount(int type) { ServiceHub.Model.Item item = GetItemInfoById(type); return item == null ? 0 : item.Amount; }

    /// <summary>Takes count items of the type from the player's (the server has taken them already).</summary>
    public void UseItem(int type, int count) { ServiceHub.Model.Item item = GetItemInfoById(type); if (item != null) item.Amount -= count; }

    /// <summary>The items held whose kind has the attribute (the function) given.</summary>
    public System.Collections.Generic.List<ServiceHub.Model.Item> GetItemsByType(int function) { return cpm.FindAll(item => item.Amount > 0 && item.Info != null && item.Info.HasAttribute(function)); }

    /// <summary>How many items of that function the player holds in all.</summary>
    public int GetFunctionOpenTotalValue(int function) { int total = 0; foreach (ServiceHub.Model.Item item in GetItemsByType(function)) total += item.Amount; return total; }

    /// <summary>Whether the player may act on the continent: the main city's own, or one open for war.</summary>
    public bool WhetherOpen(Continent continent) { return continent.IsSame(MainCity.Continent) || continent.IsCurrentlyOpenForWar; }

    [Column("Q")]
    public QuestList Quests;

    public const string _MemberProperty_Currentguild = "CurrentGuild";
    public const string _MemberProperty_Invitelist = "InviteList";
    public const string _MemberProperty_Giftlist = "GiftList";
    public const string _MemberProperty_Propertylisttotal = "PropertyListTotal";
    public const string _MemberProperty_Springquest = "SpringQuest";

    /// <summary>The player's referral rewards.</summary>
    [Column("R")]
    public ReferralGifts Gifts = new ReferralGifts();

    /// <summary>How many players the player referred today.</summary>
    [Column("S")]
    public int ReferredUserCount;

    /// <summary>When this player (as one the player referred) was referred.</summary>
    [Column("T")]
    public DateTime ReferredTime;

    /// <summary>The referral gifts waiting to be claimed.</summary>
    [Column("U")]
    public int ReferralGiftCount;

    /// <summary>The quests whose reward waits to be claimed.</summary>
    [Column("V")]
    public int QuestNotifyCount;

    /// <summary>The news the player has not read.</summary>
    [Column("W")]
    public int UnreadBlogs;

    /// <summary>Whether the player is the one chosen in a list of players.</summary>
    public bool IsSelected;

    /// <summary>The player's guild as the guild list shows it; null outside one.</summary>
    public ContinentData CurrentGuild;

    /// <summary>The guild gifts waiting for the player.</summary>
    [Column("X")]
    public int GiftCount;

    /// <summary>The guild invitations waiting for the player.</summary>
    [Column("Y")]
    public int InviteCount;

    public Mail Mail = new Mail();

    /// <summary>The ids of the players the player keeps as favourites, which the device keeps: the server's state brings none.</summary>
    public readonly System.Collections.Generic.List<string> Friends = new System.Collections.Generic.List<string>();

    /// <summary>
    /// The donation clock: each guild donation moves it one cooldown on, and a cooldown of time passed
    /// frees a donation, up to the continent's GuildDonateMaxCount.
    /// </summary>
    public DateTime LastGuildDonation;

    public int GuildDonationCap
    {
        get
        {
            double seconds = (ServerClock.GetNow() - LastGuildDonation).TotalSeconds;
            return Continent.GuildDonateCooldown <= 0 ? Continent.GuildDonateMaxCount : (int)Math.Max(0, Math.Min(Continent.GuildDonateMaxCount, seconds / Continent.GuildDonateCooldown));
        }
    }

    /// <summary>Whether the player may send gift passes to guild members.</summary>
    public bool IsGiftPassEnabled;

    /// <summary>Whether the player has a city to open.</summary>
    public bool create;

    public static PlayerState Current { get; set; }

    /// <summary>The address the account is bound to; null while it is bound to none.</summary>
    [Column("I")]
    public string BoundEmail;

    /// <summary>The units in the main city, and the room they take.</summary>
    public long AvailableTroopCount { get { return ServiceHub.Model.Troop.CalculateUnitCount(MainCity.Troops); } }
    public long AvailableTroopSpace { get { return MainCity.TotalTroopSpace; } }

    public string FormatCount(long count) { return count.ToString("N0"); }

    /// <summary>The notifications the player takes, a bit for each kind.</summary>
    [Column("J")]
    public long NotificationSetting;

    public bool IsNotificationOn(int kind) { return (NotificationSetting >> kind & 1) != 0; }

    public void SetNotification(int kind, bool on) { NotificationSetting = on ? NotificationSetting | 1L << kind : NotificationSetting & ~(1L << kind); }

    /// <summary>
    /// The player's continent as the last session reply lists it, when it is under maintenance; else null.
    /// </summary>
    public Continent ContinentUnderMaintenance
    {
        get { Continent listed = ListedContinent(); return listed != null && listed.IsUnderMaintenance ? listed : null; }
    }

    public Continent ContinentNearMaintenance
    {
        get { Continent listed = ListedContinent(); return listed != null && listed.IsNearMaintenance ? listed : null; }
    }

    private Continent ListedContinent()
    {
        return BundleOffer.Current == null ? null : BundleOffer.Current.FindByCode(Continent.Code);
    }

    /// <summary>Whether the player's rank in that guild allows the action (a bit of its RankPermissions).</summary>
    public bool HasPermission(GuildInfo guild, int permission)
    {
        ListEntry self = guild.Members.Find(member => member.lord == lid);
        return self != null && self.GuildRank < guild.RankPermissions.Length && (guild.RankPermissions[self.GuildRank] & permission) != 0;
    }

    /// <summary>Whether the player with that id is a favourite.</summary>
    public bool IsFavourite(string id)
    {
        return Friends.Contains(id);
    }

    public bool IsFavourite(long id)
    {
        return IsFavourite(id.ToString());
    }

    /// <summary>Adds the player (name, id) to the favourites.</summary>
    public void AddFavourite(string name, string id)
    {
        if (!IsFavourite(id))
            Friends.Add(id);
    }

    /// <summary>Takes the player (name, id) off the favourites.</summary>
    public void RemoveFavourite(string name, string id)
    {
        Friends.Remove(id);
    }

    /// <summary>
    /// Logs in again for the player's state (part names what changed, 0 for all) and takes the reply as
    /// Current; done, if given, learns whether it came. The screen is not blocked meanwhile.
    /// </summary>
    public void RefreshState(int part, Action<bool> done)
    {
        LoginCommand query = new LoginCommand();
        query.SetBlocking(false);
        query.Send(new MoveRequest { PlayerId = PlayerId, mpl = part }).SetCallback((reply, connection) =>
        {
            bool received = BaseResponse.SUCCESS(reply) && reply.Player != null;
            if (received)
            {
                PlayerState state = reply.Player;
                if (Current != null && Current.MainCity != null)
                {
                    state.Keep(Current);
                    state = Current;
                }
                state.Report.OwnedArmiesArray = reply.Armies;
                state.Report.ReloadArmies();
                Current = state;
            }
            if (done != null)
            {
                done(received);
            }
        });
    }

    /// <summary>
    /// Gives the held state this state's values while keeping the objects that views opened on it watch: the
    /// state itself, its report, its mail, its main city and hero, the city's buildings (by id), its technologies
    /// and its items (by type), each taking the new values through its own setters; the held state then tells its
    /// watchers that the items changed.
    /// </summary>
    private void Keep(PlayerState held)
    {
        held.Report.ReportUnreadCount = Report.ReportUnreadCount;
        held.Report.Reports = Report.Reports;
        // The messages leave this state's mail first, so that only the held mail watches them.
        MessageEntry[] inbox = Mail.Inbox;
        Mail.Inbox = null;
        held.Mail.Inbox = inbox;
        for (int i = 0; i < Technologies.Length; i++)
        {
            BuildingState fresh = Technologies[i];
            BuildingState kept = fresh == null ? null : Array.Find(held.Technologies, each => each != null && each.TypeId == fresh.TypeId);
            if (kept != null)
            {
                bool risen = fresh.Level > kept.Level;
                kept.BeginUpdate();
                Take(kept, fresh);
                kept.EndUpdate();
                Technologies[i] = kept;
                // A level that the server's tick finished rises as one the lab's check finds.
                if (risen)
                {
                    MessageBox2.ShowBriefly(string.Format(Localization.Get("BLD_TECH_PROMPT_UPGRADE_FINISH"), kept.Info.Name, kept.Level));
                    held.MainCity.TechnologyStateUpdated(kept, 1, 0);
                }
            }
        }
        Building[] buildings = MainCity.BuildingArray;
        for (int i = 0; i < buildings.Length; i++)
        {
            Building fresh = buildings[i];
            Building kept = Array.Find(held.MainCity.BuildingArray, each => each.BuildingId == fresh.BuildingId);
            if (kept != null)
            {
                kept.BeginUpdate();
                Take(kept, fresh);
                kept.EndUpdate();
                buildings[i] = kept;
            }
        }
        System.Text.Json.Nodes.JsonObject city = Mineria.Network.DataSerializer.ToNode(MainCity).AsObject();
        city.Remove("ML");
        Mineria.Network.DataSerializer.Populate(held.MainCity, city);
        held.MainCity.BuildingArray = buildings;
        System.Text.Json.Nodes.JsonObject values = Mineria.Network.DataSerializer.ToNode(this).AsObject();
        values.Remove("G");
        values.Remove("H");
        values.Remove("Mail");
        if (held.MainHero != null && MainHero != null)
        {
            Take(held.MainHero, MainHero);
            values.Remove("MainHero");
        }
        values.Remove("Technologies");
        // The items held keep their objects (by type), which open lists hold, each taking the fresh values.
        for (int i = 0; i < cpm.Count; i++)
        {
            ServiceHub.Model.Item kept = held.GetItemInfoById(cpm[i].Type);
            if (kept != null)
            {
                Take(kept, cpm[i]);
                cpm[i] = kept;
            }
        }
        values.Remove("cpm");
        // The device keeps the emblem, as it keeps the marks: the server's state brings none.
        values.Remove("CoA");
        Mineria.Network.DataSerializer.Populate(held, values);
        held.Technologies = Technologies;
        held.cpm = cpm;
        held._NotifyPropertyChanged(nameof(cpm));
    }

    /// <summary>Gives the kept object the fresh one's values through its setters, as reading the fresh one's record into it would.</summary>
    private static void Take(object kept, object fresh)
    {
        Mineria.Network.DataSerializer.Populate(kept, Mineria.Network.DataSerializer.ToNode(fresh).AsObject());
    }

    /// <summary>
    /// How long a march takes between two points of a continent: the distance in cells times the seconds a cell
    /// of the first row of the march time table.
    /// </summary>
    public TimeSpan GetMarchTime(LocatedPointF to, LocatedPointF from, bool attack)
    {
        return TimeSpan.FromSeconds(DimensionHelper.Distance(to, from) * ConfigData.Current.MarchTimeTable[0][1]);
    }

    /// <summary>Whether the player sees the lord's armies' exact counts: the player's own.</summary>
    public bool SeesExactCounts(ServiceHub.Model.LordInfo lord)
    {
        return lord.UserID == lid;
    }

    /// <summary>A count shown to others: rounded to a hundred.</summary>
    public string FormatRoundedCount(long count)
    {
        return string.Format("~{0:N0}", System.Math.Round(count / 100d) * 100);
    }

    /// <summary>What the player is allowed, one bit a permission (8192: relocating the city).</summary>
    [Column("PF")]
    public int Permissions;

    public bool IsAllowed(int flag)
    {
        return (Permissions & flag) != 0;
    }

    /// <summary>The player's marks, which the device keeps: the server's state brings none.</summary>
    public readonly MapMarks Marks = new MapMarks();

    /// <summary>The player's gems, the level of the player's spying and when the player began.</summary>
    [Column("GM")]
    public long Gem;

    /// <summary>The event currency and the arena tickets the player holds.</summary>
    public long Currency, PvpTickets;
    [Column("SL")]
    public int SpyLevel;
    [Column("RC")]
    public DateTime RoleCreateTime;

    /// <summary>Sets the held count of the item's type to the item's amount.</summary>
    public void SetItemAmount(ServiceHub.Model.Item item)
    {
        ServiceHub.Model.Item held = GetItemInfoById(item.Type);
        if (held == null)
            cpm.Add(item);
        else
            held.Amount = item.Amount;
    }

    /// <summary>How many cells the player may mark.</summary>
    [Column("MM")]
    public int MaxMarks;

    /// <summary>The player's technologies by type; null where none is known.</summary>
    public BuildingState[] Technologies = new BuildingState[0];

    /// <summary>The technology being researched, if any.</summary>
    public BuildingState TechnologyInResearch
    {
        get { return System.Array.Find(Technologies, technology => technology != null && technology.IsResearching); }
    }

    /// <summary>How many buildings the main city holds.</summary>
    public int BuildingCount;

    public void UpdateBuildingCount() { BuildingCount = MainCity.Buildings.Count; }

    /// <summary>Stat points the player has yet to spend: one for each city hall level above the continent's cap.</summary>
    public int LeftStatProperty;

    public void AllocateLeftStatProperty() { LeftStatProperty++; }

    /// <summary>The continent the player plays on: the one of the player's city.</summary>
    public Continent CurrentContinent
    {
        get { return Continent; }
    }

    /// <summary>The player's own arena signup (players without a guild) and faction selection, open until their ends.</summary>
    public bool IsArenaSignupEnabled, IsArenaSignedUp, IsArenaFactionSelectionEnabled;
    public DateTime ArenaSignupEnd, ArenaFactionSelectionEnd;

    /// <summary>Seconds until the arena signup closes.</summary>
    public float ArenaSignupTime
    {
        get { return (float)(ArenaSignupEnd - DateTime.UtcNow).TotalSeconds; }
    }

    public float ArenaFactionSelectionTime
    {
        get { return (float)(ArenaFactionSelectionEnd - DateTime.UtcNow).TotalSeconds; }
    }

    /// <summary>The player's level: the level of the main city's city hall.</summary>
    public int Level
    {
        get { return MainCity.CityHall == null ? 0 : (int)MainCity.CityHall.Level; }
    }

    public string FactionName
    {
        get { return GetFactionName(Faction); }
    }

    /// <summary>How a place stands to the player, as text (MapCell2.FriendFoeType; -1 unknown).</summary>
    public static string GetRelationText(int relation)
    {
        return Localization.Get("Relation" + relation);
    }

    /// <summary>The colour a guild's colour index shows in on the map.</summary>
    public static UnityEngine.Color GetGuildColor(int index)
    {
        return new UnityEngine.Color(index * 67 % 256 / 255f, index * 137 % 256 / 255f, index * 199 % 256 / 255f);
    }

    /// <summary>A faction's name, symbol, icon and zone sprite, by its number.</summary>
    public static string GetFactionName(int faction)
    {
        return Localization.Get("Faction" + faction);
    }

    public static string GetFactionSymbol(int faction)
    {
        return "FactionSymbol" + faction;
    }

    public static string GetFactionIconPrefab(int faction)
    {
        return "FactionIcon" + faction;
    }

    public static string GetZoneSprite(int faction)
    {
        return "Zone" + faction;
    }

    public static string FormatPower(long power)
    {
        return power.ToString("N0");
    }
}
