/*
 * Shows timed events as a scrolling list inside a hosting dialog and defines two companion types.
 * EventsDialog is opened through OpenWithSelection, which fetches events into EventStatCache when
 * none are cached and then builds the dialog. _InitializeDialog sorts the events, fills two
 * dictionaries keyed by id, builds the list items, sends a refresh request and registers for
 * per-frame updates. Each frame OnUpdate rewrites the timer labels and bonus counts, and a click
 * opens a detail panel or a guild-warning panel. SplashRedirect shows a reboot message box when
 * notified, and ClientVersion holds column-mapped kingdom data with flag and switch-timing
 * accessors.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Mineria.Utils;
using Mineria.GUI;
using Mineria.Network;

/// <summary>
/// The dictionaries outlive the list items: _kingdoms feeds OnUpdate and click lookups, _stats
/// supplies upload costs, and every response is merged into them rather than replacing them.
/// </summary>
public sealed class EventsDialog
    : UIDialog, IHostedDialog, IHostedDialogBackAction, IUpdatable, IDisposable
{
    /// <summary>
    /// The scrolling list of items; item ids are event ids, or the summary id when there are no
    /// events.
    /// </summary>
    private ScrollList _kingdomTotem;
    private ListItem[] _totemItemArray;
    /// <summary>
    /// Events keyed by Id; OnUpdate walks these values, so any event that has no list item is
    /// skipped there.
    /// </summary>
    private Dictionary<string, TimedEventInfo> _kingdoms;
    /// <summary>
    /// Stats keyed by their hpq value, matched against event ids when a list item is clicked and
    /// when stats are merged.
    /// </summary>
    private Dictionary<string, StatEntry> _stats;
    private GameObject _parentPanel;
    /// <summary>
    /// _peerStatsPanel and _guildEditDialog are the panels opened by a click; every click releases
    /// both before building a new one, so at most one of each is alive.
    /// </summary>
    private EventDetailPanel _peerStatsPanel;
    private GuildWarningPanel _guildEditDialog;

    /// <summary>
    /// Runs every frame once _InitializeDialog registers it, and is also called once at the end of
    /// _InitializeDialog so the labels are filled before the first tick.
    /// </summary>
    public void OnUpdate()
    {
        foreach (var kingdom in _kingdoms.Values)
        {
            // Events with no matching list item, such as ones merged from a later response, are
            // skipped.
            var uiItem = _kingdomTotem.GetListItem(kingdom.Id);
            if (uiItem == null)
                continue;

            var uLabelTimer = uiItem.UIObject.GetChild<UILabel>(
                "Background/Count");

            if (uLabelTimer != null)
            {
                // The states are checked in this order, so an event flagged both waiting and
                // active shows the pending text; anything matching none of the three shows Ended
                // in light gray.
                if (kingdom.IsWaiting)
                {
                    uLabelTimer.text = Localization.Format("Pending (:TK_COMMON_TIME_NAME)",
                        TimeFormatter.FormatTime(kingdom.LeadingPeriod, TimeFormatter.FormatKind.HMS));
                    uLabelTimer.color = DialogHelper.GetBlueColor();
                }
                else if (kingdom.IsWaitingForBattle)
                {
                    uLabelTimer.text = Localization.Format("Battle in :TK_COMMON_TIME_NAME",
                        TimeFormatter.FormatTime(kingdom.BattleWaitingPeriod, TimeFormatter.FormatKind.HMS));
                    uLabelTimer.color = DialogHelper.GetBlueColor();
                }
                else if (kingdom.IsActive)
                {
                    uLabelTimer.text = Localization.Format("Started :TK_COMMON_TIME_NAME ago!",
                        TimeFormatter.FormatTime(kingdom.RemainingPeriod, TimeFormatter.FormatKind.HMS));
                    uLabelTimer.color = DialogHelper.GetOrangeColor();
                }
                else
                {
                    uLabelTimer.text = Localization.Get("Ended");
                    uLabelTimer.color = DialogHelper.GetLightGrayColor();
                }
            }

            int pollCount = EventStatCache.Instance.GetEventBonus(kingdom.Id);
            // The item is rebuilt only when the count changed, so an unchanged bonus costs no list
            // refresh each frame; items start at 0, so a bonus of 0 never triggers an update.
            if (pollCount != uiItem.GetData().ItemCount)
            {
                uiItem.GetData().ItemCount = pollCount;
                _kingdomTotem.UpdateListItem(uiItem.GetData());
            }
        }

        // The open detail panel, if any, is ticked along with the list.
        if (_peerStatsPanel != null)
            _peerStatsPanel.OnUpdate();
    }

    /// <summary>
    /// Always accepts the back action.
    /// </summary>
    public bool OnBack(IHostingDialog host) { return true; }

    /// <summary>
    /// When another dialog goes on top, this one is only hidden so GoBack can show it again; when
    /// nothing replaces it, it is disposed.
    /// </summary>
    public void OnRemoved(IHostingDialog currentHost, IHostedDialog newTop)
    {
        if (newTop != null)
            DialogObject.SetActive(false);
        else
            Dispose();
    }

    public UIDialog Dialog { get { return this; } }
    public IHostedDialogBackAction BackAction { get { return this; } }
    /// <summary>
    /// Reactivates the hidden dialog and sets the host title back to the one used at
    /// initialization.
    /// </summary>
    public IHostedDialog GoBack(IHostingDialog currentHost, IHostedDialog newTop)
    {
        DialogObject.SetActive(true);
        _host.Title = Localization.Get("Powers");
        return this;
    }

    public Type DialogType { get { return GetType(); } }

    /// <summary>
    /// Receives the three arguments that CreateInHost passes to CreateDialog; events is sorted and
    /// indexed directly, so it must be non-null.
    /// </summary>
    protected void _InitializeDialog(TimedEventInfo[] events, StatEntry[] stats, string initKingdomId)
    {
        _host.Title = Localization.Get("Powers");
        _parentPanel = DialogObject.GetChild("Panel - Parent");
        _kingdomTotem = new ScrollList(
            DialogObject.GetChild(new object[]
            {
                "Panel - List",
                "KingdomTotem"
            }));
        _kingdomTotem.AddItemClickCallback(_OnItemClick);
        var dataArray = events;
        // dataArray is the same array as events, so Array.Sort reorders events in place; the list
        // items, the default focus and the dictionaries below all see priority order.
        Array.Sort(dataArray, _CompareByPriority);
        _kingdoms = new Dictionary<string, TimedEventInfo>();
        _stats = new Dictionary<string, StatEntry>();

        // Fills the dictionaries; _peerStatsPanel is still null at this point, so no panel update
        // happens.
        _MergeData(events, stats);

        // With no events, a single summary item is shown instead; clicking it only shows a brief
        // message.
        if (events.Length > 0)
        {
            _totemItemArray = new ListItem[events.Length];
            for (int i = 0; i < events.Length; ++i)
            {
                // ItemCount starts at 0 and is filled by OnUpdate from EventStatCache.
                _totemItemArray[i] = new ListItem
                {
                    ItemId = events[i].Id,
                    Title = Localization.Get(events[i].Rules.Name),
                    Symbol = events[i].Rules.Symbol,
                    Position = new Vector2(
                        events[i].Rules.PositionX,
                        events[i].Rules.PositionY),
                    ItemCount = 0,
                    IconName = "Sprite - Avator"
                };
            }
        }
        else
        {
            _totemItemArray = new ListItem[1];
            _totemItemArray[0] = new ListItem
            {
                ItemId = "TK_DIALOG_KINGDOM_LIST_DIALOG_SUMMARY",
                Title = Localization.Get("Powers"),
                ItemCount = 0,
                IconName = "Sprite - Hot"
            };
        }

        _kingdomTotem.SetListItem(null, _totemItemArray);
        // Run after the items are set, so the list is placed with its content in it.
        _AdjustKingdomTotem();

        // Initialize Focus kingdom
        if (!string.IsNullOrEmpty(initKingdomId)
            && _kingdoms.ContainsKey(initKingdomId))
        {
            // An initKingdomId unknown to _kingdoms falls back to the first event by priority;
            // with no events and no valid id, nothing is focused.
            _kingdomTotem.SetActive(initKingdomId);
        }
        else if (events.Length > 0)
        {
            _kingdomTotem.SetActive(events[0].Id);
        }
        // The events are refreshed even when the dialog was built from cached data; the reply is
        // merged by _OnResponse.
        new RequestBuilder()
            .Send(new EventsRequest())
            .SetCallback(_OnResponse);
        OnUpdate();

        // Registered last so OnUpdate only runs on a fully built dialog; _DestroyDialog
        // unregisters it.
        UpdateManager.RegisterCallback(this, UpdateManager.UpdateGroup.Default);
    }

    /// <summary>
    /// Adds or overwrites entries and never removes any, so a repeated id keeps the last item seen;
    /// null arrays and null items are skipped.
    /// </summary>
    private void _MergeData(TimedEventInfo[] events,
        StatEntry[] stats)
    {
        if (events != null)
        {
            foreach (var item in events)
            {
                if (item == null) continue;
                _kingdoms[item.Id] = item;
            }
        }

        if (stats != null)
        {
            foreach (var item in stats)
            {
                if (item == null) continue;
                _stats[item.hpq] = item;
                // If the stat belongs to the focused item and a detail panel is open, the panel
                // gets the new upload cost right away.
                if (_kingdomTotem.GetActive() != null
                    && _kingdomTotem.GetActive().GetData().ItemId == item.hpq
                    && _peerStatsPanel != null)
                {
                    _peerStatsPanel.Update(item.RankingUploadCost);
                }
            }
        }
    }

    protected override void _DestroyDialog()
    {
        // Unregistered before the list is released so OnUpdate cannot run against released
        // objects.
        UpdateManager.UnregisterCallback(this, UpdateManager.UpdateGroup.Default);
        PrefabUtils.ReleaseObject(ref _kingdomTotem);
        PrefabUtils.ReleaseObject(ref _peerStatsPanel);
        PrefabUtils.ReleaseObject(ref _guildEditDialog);
        base._DestroyDialog();
    }

    private void _AdjustKingdomTotem()
    {
        // Puts the list 58 units below the top of the host view; for a view 600 high, y = 600 / 2
        // - 58 = 242.
        _kingdomTotem.GetUIObject().transform.localPosition = new Vector3(0,
            _host.ViewRect.height / 2 - 58, 0);
    }

    private void _OnItemClick(ScrollList item, ListItem data, bool selected)
    {
        // Any open panel is released first, so a click replaces the previous panel rather than
        // stacking another one.
        PrefabUtils.ReleaseObject(ref _peerStatsPanel);
        PrefabUtils.ReleaseObject(ref _guildEditDialog);
        // The summary item has no event behind it; after the message, the selection is set back to
        // it.
        if (data.ItemId == "TK_DIALOG_KINGDOM_LIST_DIALOG_SUMMARY")
        {
            MessageBox2.ShowBriefly(Localization.Get(
                "Summaries of all VisibleKingdoms"));

            item.SetSelected(data.ItemId);
            return;
        }

        TimedEventInfo kingdom = null;
        #region Query Kingdom
        _kingdoms.TryGetValue(data.ItemId, out kingdom);
        #endregion

        if (kingdom != null)
        {
            // Guild events need a guild: without one, the warning panel opens with return and
            // continue callbacks and no detail panel is built.
            if (kingdom.Timing.IsGuild
                && PlayerState.Current.GuildInfo == null)
            {
                _guildEditDialog = new GuildWarningPanel(_parentPanel,
                    _OnGuildEditReturn,
                    _OnGuildEditContinue);
                DepthSorter.UpdateDepths(_guildEditDialog.UIObject);
                MessageBox2.ShowBriefly(
                    Localization.Get(
                        "You must have a Guild to view Guild Power details!"));
                return;
            }

            // The upload cost stays 0 when no stat has arrived for this event; a stat that is
            // found is also pushed into EventStatCache.
            long uploadCost = 0;
            StatEntry stat;
            if (_stats.TryGetValue(kingdom.Id, out stat))
            {
                uploadCost = stat.RankingUploadCost;

                EventStatCache.Instance.SetStat(stat);
            }

            _peerStatsPanel = new EventDetailPanel(
                _parentPanel,
                kingdom,
                uploadCost);
            UIWidget uiBackground = _peerStatsPanel.UIObject.GetComponent<UIWidget>();
            if(uiBackground != null)
            {
                // All four edges are anchored to _parentPanel at relative 0 or 1 with no offset,
                // which stretches the panel to fill its parent.
                uiBackground.bottomAnchor.target = _parentPanel.transform;
                uiBackground.leftAnchor.target = _parentPanel.transform;
                uiBackground.rightAnchor.target = _parentPanel.transform;
                uiBackground.topAnchor.target = _parentPanel.transform;
                uiBackground.bottomAnchor.Set(0.0f, 0.0f);
                uiBackground.leftAnchor.Set(0.0f, 0.0f);
                uiBackground.rightAnchor.Set(1.0f, 0.0f);
                uiBackground.topAnchor.Set(1.0f, 0.0f);
                
            }

            _host.Dialog.AdjustPanelDepth(_peerStatsPanel.UIObject);
            DepthSorter.UpdateDepths(_peerStatsPanel.UIObject);
        }
    }

    public static void OpenDefault()
    {
        // OpenDefault and OpenInHost both reduce to OpenWithSelection with no focus id.
        OpenInHost((IHostingDialog)null);
    }

    public static void OpenInHost(IHostingDialog host)
    {
        OpenWithSelection(host, null);
    }

    public static void OpenWithSelection(IHostingDialog host, string initKingdomId)
    {
        // A null host is replaced by the first open FullScreenDialog, or by a new one from
        // ShowRed.
        if (host == null)
        {
            host = UIDialog.GetFirstDialogOfType(
                typeof(ServiceHub.GUI.Dialog.FullScreenDialog)) as IHostingDialog;
            if (host == null)
                host = ServiceHub.GUI.Dialog.FullScreenDialog.ShowRed();
        }

        // With no cached events, the dialog is built in the request callback, which ignores its
        // arguments and reads whatever the cache holds at that moment.
        if (EventStatCache.Instance.Events == null)
        {
            var user = Account.GetCurrent();
            new RequestBuilder()
                .Send(new EventsRequest())
                .SetCallback((response, change) =>
                    CreateInHost(host,
                        EventStatCache.Instance.Events,
                        EventStatCache.Instance.Stats,
                        initKingdomId));
        }
        else
        {
            CreateInHost(host,
                EventStatCache.Instance.Events,
                EventStatCache.Instance.Stats,
                initKingdomId);
        }
    }

    public static EventsDialog CreateInHost(
        IHostingDialog host,
        TimedEventInfo[] events,
        StatEntry[] stats,
        string initKingdomId)
    {
        // Creates the dialog under the name KingdomListDialog, handing events, stats and
        // initKingdomId on to initialization, then hosts it.
        var instance = UIDialog.CreateDialog<EventsDialog>(host,
            "KingdomListDialog",
            events, stats, initKingdomId);
        host.HostDialog(instance);
        return instance;
    }

    private static int _CompareByPriority(TimedEventInfo a, TimedEventInfo b)
    {
        // Orders by ascending PriorityId; for 3 and 7 it returns -4, so the event with 3 comes
        // first.
        return a.Rules.PriorityId - b.Rules.PriorityId;
    }

    private void _OnResponse(EventsResponse response, PropertyChange change)
    {
        // On failure only a brief message is shown and nothing is merged.
        if (!BaseResponse.SUCCESS(response))
        {
            MessageBox2.ShowBriefly(Localization.Get(MessageFactory.LookupString(1648921896)));
            return;
        }

        // The cache is refreshed before the disposed check, so a reply that arrives after the
        // dialog has closed still updates the shared data.
        EventStatCache.Instance.LoadFromResponse(response);

        if(IsDisposed == true)
            return;

        _MergeData(response.Events, response.Stats);
    }

    /// <summary>
    /// Both guild-warning callbacks open GuildDialog in this host and differ only in the text key
    /// they pass.
    /// </summary>
    private void _OnGuildEditContinue()
    {
        ServiceHub.GUI.Dialog.GuildDialog.Show(_host, (ContinentData)null,
            "TK_ID_PANEL_GUILD_QUERY_INFO_ACTION_TEXT");
    }

    private void _OnGuildEditReturn()
    {
        ServiceHub.GUI.Dialog.GuildDialog.Show(_host, (ContinentData)null,
            "TK_ID_PANEL_GUILD_QUERY_INFO_RETURN_TEXT");
    }
}

/// <summary>
/// A change notifier with no value of its own: every property returns a fixed empty value, and
/// Notify only triggers the reboot message.
/// </summary>
public sealed class SplashRedirect : IChangeNotifier
{
    public int Priority { get { return -1; } }

    public string Name { get { return GetType().Name; } }

    public object Value
    {
        get { return null; }
        set { }
    }

    public object PreviousValue { get { return null; } }

    public Type ValueType { get { return null; } }

    public Type OwnerType { get { return null; } }

    public bool IsDirty { get { return false; } }

    public void Notify(PropertyChange change)
    {
        // The message box is queued through UpdateManager rather than opened inside the
        // notification call.
        UpdateManager.BeginInvoke(() => ShowSplashMessage());
    }

    public static void ShowSplashMessage()
    {
        MessageBox.Show(Localization.Get("Unable to query kingdoms!"),
            Localization.Get(MessageFactory.LookupString(1648932853)),
            ServiceHub.Scene.SplashScene.GetRebootAction(),
            true);
    }
}

/// <summary>
/// Fields are mapped by lettered columns; Tier, Version and SlotIndex start at 4, 1 and -1 unless
/// assigned.
/// </summary>
public sealed class ClientVersion
{
    [Column("A")]
    public string KingdomName;

    [Column("B")]
    public DateTime CreatedAt;

    [Column("C")]
    public int Level;

    [Column("D")]
    public string[] Tags;

    [Column("E")]
    public string OwnerName;

    [Column("F")]
    public string FactionName;

    [Column("J")]
    public int ConfigFlags;

    [Column("K")]
    public string[] SwitchTimestamps;

    /// <summary>
    /// A positive override replaces the config value in the matching period property; 0 or less
    /// falls back to the config.
    /// </summary>
    [Column("AW")]
    public int ConsiderationPeriodOverride;

    [Column("AX")]
    public int DecisionPeriodOverride;

    [Column("L")]
    public string RegionName;

    [Column("S")]
    public DateTime HomelandBorderStart;

    [Column("T")]
    public DateTime HomelandBorderEnd;

    [Column("U")]
    public int Rank;

    [Column("V")]
    public string Title;

    [Column("X")]
    public string Description;

    [Column("Y")]
    public string Slogan;

    [Column("Z")]
    public DateTime ExpireAt;

    [Column("AB")]
    public int Capacity;

    [Column("AF")]
    public DateTime StartAt;

    [Column("AI")]
    public string[] Members;

    [Column("AJ")]
    public DateTime TeleportAvailableAt;

    [Column("AK")]
    public int Score;

    [Column("AL")]
    public Mineria.Data.Point Location;

    [Column("AM")]
    public ServiceHub.Model.LordInfo Lord;

    [Column("AO")]
    public float Zoom;

    [Column("AQ")]
    public ClientConfig Terrain;

    [Column("AR")]
    public int Season;

    [Column("AS")]
    public Troop2[] Units;

    [Column("AT")]
    public Troop2[] Reinforcements;

    [Column("AU")]
    public long RegionFlags;

    [Column("AV")]
    public CounterSet[] Buildings;

    [Column("AY")]
    public string[][] Routes;

    [Column("AP")]
    public Mineria.Data.Rectangle Bounds;

    [Column("AZ")]
    public DateTime RevealAt;

    [Column("BA")]
    public string CodeName;

    [Column("BB")]
    public int Sequence;

    [Column("BC")]
    public float Progress;

    [Column("BH")]
    public ServiceHub.Model.LordInfo Governor;

    [Column("BM")]
    public DateTime NextResetAt;

    [Column("BN")]
    public RewardEntry[] Rewards;

    [Column("M")]
    public int Tier = 4;

    [Column("N")]
    public int Version = 1;

    [Column("AA")]
    public int SlotIndex = -1;

    [Exposed]
    public int FactionSwitchDecisionPeriod
    {
        get
        {
            // An override of 0 falls back to the config week length, while an override of 3600
            // returns 3600.
            if (DecisionPeriodOverride > 0)
                return DecisionPeriodOverride;

            return ConfigData.Current.WeekLengthSeconds;
        }
    }

    [Exposed]
    public int FactionSwitchConsiderationPeriod
    {
        get
        {
            if (ConsiderationPeriodOverride > 0)
                return ConsiderationPeriodOverride;

            return ConfigData.Current.SeasonLengthSeconds;
        }
    }

    /// <summary>
    /// Returns null when SwitchTimestamps is null, sid is out of range or the entry is empty;
    /// otherwise it returns the parsed entry.
    /// </summary>
    public DateTime? GetSwitchTime(int sid)
    {
        DateTime? switchDate = null;
        if (SwitchTimestamps != null && 0 <= sid && sid < SwitchTimestamps.Length
            && !string.IsNullOrEmpty(SwitchTimestamps[sid]))
                switchDate = DataSerializer.GetInstance().ParseDateTime(SwitchTimestamps[sid]);

        return switchDate;
    }

    public bool HasNoSwitchTime(int sid)
    {
        return !GetSwitchTime(sid).HasValue;
    }

    public bool IsSwitchScheduled(int sid)
    {
        var switchDate = GetSwitchTime(sid);
        return switchDate.HasValue && switchDate.Value > ServerClock.GetCurrentTime();
    }

    /// <summary>
    /// For a future switch, IsSwitchDecided and IsSwitchPending split on the decision period: with
    /// a period of 3600 s, a switch 5000 s away is decided and one 1000 s away is pending.
    /// </summary>
    public bool IsSwitchDecided(int sid)
    {
        var switchDate = GetSwitchTime(sid);
        return switchDate.HasValue && switchDate.Value > ServerClock.GetCurrentTime()
            && (switchDate.Value - ServerClock.GetCurrentTime()).TotalSeconds >= FactionSwitchDecisionPeriod;
    }

    public bool IsSwitchPending(int sid)
    {
        var switchDate = GetSwitchTime(sid);
        return switchDate.HasValue && switchDate.Value > ServerClock.GetCurrentTime()
            && (switchDate.Value - ServerClock.GetCurrentTime()).TotalSeconds < FactionSwitchDecisionPeriod;
    }

    /// <summary>
    /// Time left until the switch enters its decision period, and 0 unless the switch is decided;
    /// 5000 s away with a 3600 s period gives 1400.
    /// </summary>
    public double GetSecondsBeforeDecisionPeriod(int sid)
    {
        double result = 0;
        if (IsSwitchDecided(sid))
        {
            var switchDate = GetSwitchTime(sid);
            if (switchDate.HasValue)
                result = (switchDate.Value - ServerClock.GetCurrentTime()).TotalSeconds
                - FactionSwitchDecisionPeriod;
        }
        return result;
    }

    /// <summary>
    /// Seconds left until the switch, but only while it is pending; otherwise 0.
    /// </summary>
    public double GetSecondsUntilDecision(int sid)
    {
        double result = 0;
        if (IsSwitchPending(sid))
        {
            var switchDate = GetSwitchTime(sid);
            if (switchDate.HasValue)
                result = (switchDate.Value - ServerClock.GetCurrentTime()).TotalSeconds;
        }
        return result;
    }

    [Exposed]
    public bool IsThroneTeleportAvailable
    {
        get { return TeleportAvailableAt > ServerClock.GetCurrentTime(); }
    }

    /// <summary>
    /// Each flag property tests one bit of ConfigFlags; ConfigFlags 18 sets bits 16 and 2, so
    /// IsFactionWarEnded and TeleportCityAfterMassiveDefeatInForeignSection are true and the rest
    /// are false.
    /// </summary>
    [Exposed]
    public bool IsFactionWarEnded
    {
        get { return (ConfigFlags & 16) > 0; }
    }

    [Exposed]
    public bool IsLegendaryKing
    {
        get { return (ConfigFlags & 128) > 0; }
    }

    [Exposed]
    public bool NoCollisionOnResource
    {
        get { return (ConfigFlags & 1) > 0; }
    }

    [Exposed]
    public bool TeleportCityAfterMassiveDefeatInForeignSection
    {
        get { return (ConfigFlags & 2) > 0; }
    }

    [Exposed]
    public bool TempleRequiredToPushBorder
    {
        get { return (ConfigFlags & 4) > 0; }
    }

    [Exposed]
    public bool NoShieldNearTemple
    {
        get { return (ConfigFlags & 256) > 0; }
    }

    [Exposed]
    public bool IsElementResourceMode
    {
        get { return (ConfigFlags & 2048) > 0; }
    }

    [Exposed]
    public bool IsKingdomSemiTransparent
    {
        get { return (ConfigFlags & 4096) > 0; }
    }

    [Exposed]
    public bool PopMessageOnTap
    {
        get { return (ConfigFlags & 8192) > 0; }
    }

    [Exposed]
    public bool IsKingdomHidden
    {
        get { return (ConfigFlags & 32768) > 0; }
    }

    [Exposed]
    public bool HideCities
    {
        get { return (ConfigFlags & 16384) > 0; }
    }

    [Exposed]
    public bool ShowCoAInstead
    {
        get { return (ConfigFlags & 65536) > 0; }
    }

    [Exposed]
    public bool TeleportCooldownAfterAttack
    {
        get { return (ConfigFlags & 512) > 0; }
    }

    [Exposed]
    public bool OverrideGlobalHospitalEnergyCap
    {
        get { return (ConfigFlags & 262144) > 0; }
    }

    [Exposed]
    public bool EnableHospitalEnergyCap
    {
        get { return (ConfigFlags & 524288) > 0; }
    }

    [Exposed]
    public bool CrossKingdomWarStartCountdown
    {
        get { return (ConfigFlags & 1048576) > 0; }
    }

    [Exposed]
    public bool CrossKingdomWarEndCountdown
    {
        get { return (ConfigFlags & 2097152) > 0; }
    }

    [Exposed]
    public bool OverrideGlobalBarrackBoost
    {
        get { return (ConfigFlags & 4194304) > 0; }
    }

    [Exposed]
    public bool EnableBarrackBoost
    {
        get { return (ConfigFlags & 8388608) > 0; }
    }

    [Exposed]
    public bool CheckFactionWarTechnology
    {
        get { return (ConfigFlags & 16777216) > 0; }
    }

    [Exposed]
    public bool HideTempleOnMiniMap
    {
        get { return (ConfigFlags & 67108864) > 0; }
    }

    [Exposed]
    public bool GrantThroneTitle
    {
        get { return (ConfigFlags & 134217728) > 0; }
    }

    [Exposed]
    public bool NoLake
    {
        get { return (ConfigFlags & 536870912) > 0; }
    }

    /// <summary>
    /// The region properties test bits of the 64-bit RegionFlags in the same way.
    /// </summary>
    [Exposed]
    public bool ShowRegionBorder
    {
        get { return ((RegionFlags & 4L) > 0); }
    }

    [Exposed]
    public bool NoShield
    {
        get { return ((RegionFlags & 16L) > 0); }
    }

    [Exposed]
    public bool NoPvP
    {
        get { return ((RegionFlags & 32L) > 0); }
    }

    [Exposed]
    public bool AttackAll
    {
        get { return ((RegionFlags & 64L) > 0); }
    }

    [Exposed]
    public bool InactiveRegionOnlyCountdown
    {
        get { return ((RegionFlags & 128L) > 0); }
    }

    [Exposed]
    public bool EnableMegaBuff
    {
        get { return ((RegionFlags & 512L) > 0); }
    }

    [Exposed]
    public bool EnableCrownWar
    {
        get { return ((RegionFlags & 1024L) > 0); }
    }

    /// <summary>
    /// True only strictly between the start and end times; with both left at their default values
    /// it is always false.
    /// </summary>
    [Exposed]
    public bool IsGuildHomelandBorderDown
    {
        get
        {
            var now = ServerClock.GetCurrentTime();
            return HomelandBorderStart < now && now < HomelandBorderEnd;
        }
    }

    /// <summary>
    /// Compares kingdomId to each tag by exact string equality; null Tags or no match gives false.
    /// </summary>
    public bool HasTag(string kingdomId)
    {
        bool matched = false;
        if (Tags != null)
        {
            for (int i = 0; i < Tags.Length; ++i)
            {
                if (kingdomId == Tags[i]) { matched = true; break; }
            }
        }
        return matched;
    }
}
