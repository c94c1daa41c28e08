using System;
using System.ComponentModel;
using System.Linq;

using Mineria.Data;

/// <summary>
/// Badge counts for one player. Each count raises its own change notification when its source
/// changes.
/// </summary>
public sealed class NotificationBadgeModel : 
    ObservableEntity
{
    public NotificationBadgeModel(PlayerState lord)
    {
        Lord = lord;
        // Every subscription made here is removed in _DisposeInternal. Keep them paired, or the
        // sources keep holding this model through its handlers.
        Lord.PropertyChanged += OnLordPropertyChanged;
        Lord.Mail.PropertyChanged += OnLordMailPropertyChanged;
        Lord.Report.PropertyChanged += OnLordReportPropertyChanged;
        // Assigned through the property so that it also subscribes to the guild.
        _CurrentGuild = Lord.CurrentGuild;

        _helpCount = HelpSystem.GetHelpCount();
        // Starting values. GuildHelpCount is re-read from GuildHelpService on every GuildHelp
        // change.
        _guildHelpCount = GuildHelpService.GuildHelpCount;

        GameContext.Current.AddHelpCountChangedListener(new EventHandler(OnHelpCountChanged));

        GuildHelpService.GuildHelp.PropertyChanged += new PropertyChangedEventHandler(OnGuildHelpPropertyChanged);
        EventStatCache.Instance.AddChangedListener(OnInstanceEffectChanged);
    }
    #region Attributes

    ContinentData _currentGuild;
    readonly PlayerState Lord;

    #endregion

    #region Private properties

    ContinentData _CurrentGuild
    {
        get
        {
            return _currentGuild;
        }
        // Unsubscribes from the old guild before subscribing to the new one. Setting null only
        // unsubscribes, as dispose does.
        set
        {
            if (_currentGuild != null)
                _currentGuild.PropertyChanged -= _OnCurrentGuildPropertyChanged;

            _currentGuild = value;

            if (_currentGuild != null)
                _currentGuild.PropertyChanged += _OnCurrentGuildPropertyChanged;
        }
    }

    #endregion

    #region Public properties
    public int TotalCount
    {
        get
        {
            // Sum of eight counts; QuestCount, ReferralGiftCount and GuildHelpCount are left out.
            // E.g. 3 mail + 2 reports, rest 0, gives 5.
            return MailCount + ReportCount + GuildCount + NewsCount + HelpCount + BagCount + ReferralCount + EventCount;
        }
    }

    public int NewsCount
    {
        get
        {
            return Lord.UnreadBlogs;
        }
    }

    public int MailCount
    {
        get
        {
            return Lord.Mail.InboxUnreadCount;
        }
    }

    public int ReportCount
    {
        get
        {
            return Lord.Report.ReportUnreadCount;
        }
    }

    public int GuildCount
    {
        get
        {
            // Counts gifts while in a guild, invitations otherwise.
            if (_currentGuild != null)
                return Lord.GiftCount;

            return Lord.InviteCount;
        }
    }

    public int BagCount
    {
        get
        {
            return GameContext.Current.ItemBagBadge(Lord);
        }
    }

    public int ReferralCount
    {
        get
        {
            return Lord.ReferralGiftCount;
        }
    }

    public int QuestCount
    {
        get
        {
            return Lord.QuestNotifyCount;
        }
    }

    public int ReferralGiftCount
    {
        get
        {
            // Subtracts 1 for a joining reward and 1 per type-1 gift, e.g. 3 - 1 - 2 = 0. Nothing
            // clamps the result at zero.
            var count = Lord.ReferralGiftCount;
            if (Lord.Gifts.JoiningReward != null)
                count--;
            RewardKind[] items = Lord.Gifts.GetTypeGifts(1);
            if (items != null)
                count -= items.Length;

            return count;
        }
    }

    public int EventCount
    {
        get
        {
            return EventStatCache.Instance.GetTotalEventBonus();
        }
    }

    int _helpCount;
    public int HelpCount
    {
        get
        {
            return _helpCount;
        }
        set
        {
            this._SetProperty(nameof(HelpCount), ref _helpCount, value);
        }
    }

    int _guildHelpCount;
    public int GuildHelpCount
    {
        get
        {
            return _guildHelpCount;
        }
    }
    #endregion

    private void OnGuildHelpCountChanged()
    {
        this._SetProperty(nameof(GuildHelpCount), ref _guildHelpCount, GuildHelpService.GuildHelpCount);
    }

    #region Protected methods

    protected override void _DisposeInternal()
    {
        _CurrentGuild = null;
        Lord.PropertyChanged -= OnLordPropertyChanged;
        Lord.Mail.PropertyChanged -= OnLordMailPropertyChanged;
        Lord.Report.PropertyChanged -= OnLordReportPropertyChanged;
        GameContext.Current.RemoveHelpCountChangedListener(new EventHandler(OnHelpCountChanged));
        GuildHelpService.GuildHelp.PropertyChanged -= new PropertyChangedEventHandler(OnGuildHelpPropertyChanged);
        EventStatCache.Instance.RemoveChangedListener(OnInstanceEffectChanged);

        base._DisposeInternal();
    }
    #endregion

    #region Private methods
    private void OnInstanceEffectChanged()
    {
        this._NotifyPropertyChanged(nameof(EventCount));
    }

    private void OnHelpCountChanged(object sender, EventArgs e)
    {
        this._NotifyPropertyChanged(nameof(HelpCount));
    }
    private void OnLordPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        var names = new PropertyNameCollection(e);

        //公會屬性變更
        if (names.Contains(PlayerState._MemberProperty_Currentguild))
        {
            // The subscription moves to the new guild before GuildCount is raised, so readers see
            // the new membership.
            _CurrentGuild = Lord.CurrentGuild;
            _NotifyPropertyChanged(nameof(GuildCount));
        }

        //公會揪團屬性改變
        if (names.Contains(PlayerState._MemberProperty_Propertylisttotal))
        {
            _NotifyPropertyChanged(nameof(ReferralGiftCount));
        }

        //公會收到邀請或禮物
        if (_currentGuild == null)
        {
            if (names.Contains(PlayerState._MemberProperty_Invitelist))
                _NotifyPropertyChanged(nameof(GuildCount));
        }
        else if (names.Contains(PlayerState._MemberProperty_Giftlist))
        {
            _NotifyPropertyChanged(nameof(GuildCount));
        }

        if (names.Contains(MessageFactory.LookupString(1648981859)))
        {
            _NotifyPropertyChanged(nameof(ReferralCount));
        }

        if (names.Contains(PlayerState._MemberProperty_Springquest))
        {
            _NotifyPropertyChanged(nameof(BagCount));
        }
    }

    private void OnLordMailPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        var names = new PropertyNameCollection(e);

        if (names.Contains(Mail._MemberProperty_Inboxunreadcount))
        {
            _NotifyPropertyChanged(nameof(MailCount));
        }
    }

    private void OnLordReportPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        var names = new PropertyNameCollection(e);

        // Any of these three report members changes ReportCount.
        if (names.Contains(ReportData._MemberProperty_Reportoutput,
                ReportData._MemberProperty_Reportselected,
                ReportData._MemberProperty_Reportunreadcount))
        {
            _NotifyPropertyChanged(nameof(ReportCount));
        }
    }

    private void OnGuildHelpPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        OnGuildHelpCountChanged();
    }

    private void _OnCurrentGuildPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
    }
    #endregion
}
