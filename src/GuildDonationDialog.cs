public sealed partial class GuildDonationDialog : ButtonDialog {
    /// <summary>
    /// Profile this dialog reads its continent data from and writes the pending donation and
    /// donation text to.
    /// </summary>
    private GuildProfile guildProfile;
    /// <summary>
    /// Alpha values of each accepted donation, in click order; sent as Ids when the dialog closes,
    /// and their count drives the cooldown math in _DisposeInternal.
    /// </summary>
    private System.Collections.Generic.List<int> donatedIds;
    /// <summary>
    /// Running totals deducted locally per resource; RevertDonations adds them back if the server
    /// rejects the batch.
    /// </summary>
    private long crystalDonated;
    private long mithrilDonated;
    private long goldDonated;
    private long gemDonated;
    /// <summary>
    /// pendingPoints and research are set only in _DisposeInternal, so RevertDonations can take
    /// back the points added there.
    /// </summary>
    private long pendingPoints;
    private ContinentData continentData;
    private GuildResearch research;
    /// <summary>
    /// Donation time captured when the dialog opens and restored by RevertDonations on failure.
    /// </summary>
    private System.DateTime previousDonationTime;
    /// <summary>
    /// Starts at the player's donation cap and drops by one per accepted donation; at zero Donate
    /// refuses further clicks with the cooldown message.
    /// </summary>
    private int remainingDonations;
    public GuildDonationDialog() {
    }
    protected void _InitializeDialog(UnityEngine.Rect rect, GuildProfile profile) {
        _backgroundMode = Mineria.GUI.UIDialog.BackgroundMode.LightDismiss;
        _fullScreenEffect = Mineria.GUI.UIDialog.FullScreenEffect.Disabled;
        guildProfile = profile;
        previousDonationTime = PlayerState.Current.LastGuildDonation;
        donatedIds = new System.Collections.Generic.List<int>();
        continentData = guildProfile.GetContinentData();
        remainingDonations = PlayerState.Current.GuildDonationCap;
        GuildDonationDialog.ButtonContext context;
        ConfigEntry config;
        // The option list comes from research 0 of the guild's continent.
        GuildResearch guildResearch = continentData.GetResearch(0);
        config = guildResearch.GetConfig(continentData.Continent);
        System.Collections.Generic.List<ButtonDialog.ButtonEntry> entries;
        entries = new System.Collections.Generic.List<ButtonDialog.ButtonEntry>();
        for (int i = 0; i < config.options.Length; i++) {
            context = new GuildDonationDialog.ButtonContext();
            context.owner = this;
            context.item = config.options[i];
            // Beta picks the resource: 0 crystal, 1 mithril, 2 gold, 3 gem; case 3 breaks out to
            // the shared Add below, and any other value gets no button.
            switch (context.item.Beta) {
            case 0:
                entries.Add(new ButtonDialog.ButtonEntry(){TextKey = MessageFactory.LookupString(1648898947), Setup = new Callback<UnityEngine.GameObject>(context.OnCrystal), Clicked = new System.Action(context.OnCrystal)});
                continue;
            case 1:
                entries.Add(new ButtonDialog.ButtonEntry(){TextKey = MessageFactory.LookupString(1648898991), Setup = new Callback<UnityEngine.GameObject>(context.OnMithril), Clicked = new System.Action(context.OnMithril)});
                continue;
            case 2:
                entries.Add(new ButtonDialog.ButtonEntry(){TextKey = MessageFactory.LookupString(1648898939), Setup = new Callback<UnityEngine.GameObject>(context.OnGold), Clicked = new System.Action(context.OnGold)});
                continue;
            case 3:
                break;
            default:
                continue;
            }
            entries.Add(new ButtonDialog.ButtonEntry(){TextKey = MessageFactory.LookupString(1648898818), Setup = new Callback<UnityEngine.GameObject>(context.OnGem), Clicked = new System.Action(context.OnGem)});
        }
        this.PlaceButtons(rect, CreateButtons(DialogObject, entries.ToArray()), 16f, 12f, 20f, 6f, ButtonDialog.ButtonLayout.Vertical);
        this.UpdateTitle();
    }
    /// <summary>
    /// Applies one donation locally: checks the balance, deducts Gamma, adds Delta to the profile's
    /// pending donation and records Alpha; nothing reaches the server until the dialog is disposed.
    /// </summary>
    private void Donate(ResourceAmounts donation) {
        if (remainingDonations > 0) {
            switch (donation.Beta) {
            case 0:
                if (PlayerState.Current.MainCity.CrystalAvailable >= donation.Gamma) {
                    PlayerState.Current.MainCity.Crystal -= donation.Gamma;
                    crystalDonated += donation.Gamma;
                } else {
                    // A short balance returns here without using up a donation or changing any
                    // totals.
                    MessageBox2.ShowBriefly(ServerErrorCode.ERROR_NOT_ENOUGH_RESOURCE);
                    return;
                }
                break;
            case 1:
                if (PlayerState.Current.MainCity.MithrilAvailable >= donation.Gamma) {
                    PlayerState.Current.MainCity.Mithril -= donation.Gamma;
                    mithrilDonated += donation.Gamma;
                } else {
                    MessageBox2.ShowBriefly(ServerErrorCode.ERROR_NOT_ENOUGH_RESOURCE);
                    return;
                }
                break;
            case 2:
                if (PlayerState.Current.MainCity.GoldAvailable >= donation.Gamma) {
                    PlayerState.Current.MainCity.Gold -= donation.Gamma;
                    goldDonated += donation.Gamma;
                } else {
                    MessageBox2.ShowBriefly(ServerErrorCode.ERROR_NOT_ENOUGH_RESOURCE);
                    return;
                }
                break;
            case 3:
                if (PlayerState.Current.Gem >= donation.Gamma) {
                    PlayerState.Current.Gem -= donation.Gamma;
                    gemDonated += donation.Gamma;
                } else {
                    MessageBox2.ShowBriefly(ServerErrorCode.ERROR_NOT_ENOUGH_GEM);
                    return;
                }
                break;
            }
            remainingDonations--;
            GuildProfile profile = guildProfile;
            profile.SetPendingDonation(profile.GetPendingDonation() + donation.Delta);
            donatedIds.Add(donation.Alpha);
            this.UpdateTitle();
        } else {
            MessageBox2.ShowBriefly(ServerErrorCode.ERROR_GUILD_DONATION_IN_COOLDOWN);
        }
    }
    /// <summary>
    /// Fills the amount label with Gamma in a looked-up number format and the reward label with
    /// Delta through a localized format, then attaches a PressAndHold targeting the button with
    /// threshold 0.5 and interval 0.1.
    /// </summary>
    private void SetupButton(UnityEngine.GameObject button, ResourceAmounts donation) {
        MineriaExtensions.GetChild<UILabel>(button, MessageFactory.LookupString(1648898131)).text = donation.Gamma.ToString(MessageFactory.LookupString(1648886847));
        MineriaExtensions.GetChild<UILabel>(button, MessageFactory.LookupString(1648892293)).text = Localization.Format(MessageFactory.LookupString(1648898858), new object[]{donation.Delta});
        Mineria.GUI.PressAndHold pressAndHold = button.AddComponent<Mineria.GUI.PressAndHold>();
        pressAndHold.Target = button;
        pressAndHold.Threshold = 0.5f;
        pressAndHold.Interval = 0.1f;
    }
    /// <summary>
    /// The title shows remaining donations against the continent's maximum, and the same text goes
    /// to the profile; _DisposeInternal clears it with null.
    /// </summary>
    private void UpdateTitle() {
        this.SetTitle(string.Format(MessageFactory.LookupString(1648892893), remainingDonations, continentData.Continent.GuildDonateMaxCount));
        guildProfile.SetDonationText(this.GetTitle());
    }
    /// <summary>
    /// Undoes the optimistic work after a failed response: takes back the points added to research,
    /// refunds each resource total and restores the donation time from when the dialog opened.
    /// </summary>
    private void RevertDonations() {
        if (research != null) {
            research.Points -= pendingPoints;
        }
        PlayerState.Current.Gem += gemDonated;
        PlayerState.Current.MainCity.Crystal += crystalDonated;
        PlayerState.Current.MainCity.Mithril += mithrilDonated;
        PlayerState.Current.MainCity.Gold += goldDonated;
        PlayerState.Current.LastGuildDonation = previousDonationTime;
    }
    /// <summary>
    /// Builds one localized phrase per donated resource in gem, crystal, mithril, gold order, then
    /// joins one, two or three phrases with a matching template inside the outer message; with no
    /// phrases nothing is shown.
    /// </summary>
    private void ShowDonationSummary() {
        System.Collections.Generic.List<string> parts;
        parts = new System.Collections.Generic.List<string>();
        if (gemDonated > 0L) {
            parts.Add(string.Format(Mineria.GUI.LocalizedStringPhrase.JavaFormatToCSharp(Localization.Get(MessageFactory.LookupString(1648898764))), gemDonated));
        }
        if (crystalDonated > 0L) {
            parts.Add(string.Format(Mineria.GUI.LocalizedStringPhrase.JavaFormatToCSharp(Localization.Get(MessageFactory.LookupString(1648898788))), crystalDonated));
        }
        if (mithrilDonated > 0L) {
            parts.Add(string.Format(Mineria.GUI.LocalizedStringPhrase.JavaFormatToCSharp(Localization.Get(MessageFactory.LookupString(1648898688))), mithrilDonated));
        }
        if (goldDonated > 0L) {
            parts.Add(string.Format(Mineria.GUI.LocalizedStringPhrase.JavaFormatToCSharp(Localization.Get(MessageFactory.LookupString(1648898748))), goldDonated));
        }
        switch (parts.Count) {
        case 1:
            MessageBox2.ShowBriefly(Localization.Format(MessageFactory.LookupString(1648898647), new object[]{parts[0]}));
            break;
        case 2:
            MessageBox2.ShowBriefly(Localization.Format(MessageFactory.LookupString(1648898647), new object[]{string.Format(Mineria.GUI.LocalizedStringPhrase.JavaFormatToCSharp(Localization.Get(MessageFactory.LookupString(1648898682))), parts[0], parts[1])}));
            break;
        case 3:
            MessageBox2.ShowBriefly(Localization.Format(MessageFactory.LookupString(1648898647), new object[]{string.Format(Mineria.GUI.LocalizedStringPhrase.JavaFormatToCSharp(Localization.Get(MessageFactory.LookupString(1648898586))), parts[0], parts[1], parts[2])}));
            break;
        }
    }
    /// <summary>
    /// When anything was donated, commits the batch: moves the pending donation into research
    /// points, advances the donation time and sends the Alpha list; the response decides whether
    /// RevertDonations runs.
    /// </summary>
    protected override void _DisposeInternal() {
        if (donatedIds.Count > 0) {
            research = continentData.GetResearch(0);
            pendingPoints = guildProfile.GetPendingDonation();
            research.Points += pendingPoints;
            guildProfile.SetPendingDonation(0);
            System.DateTime nextDonation;
            // earliest is now minus (max - count) cooldowns. Example: max 5, cooldown 600 and 2
            // donations give now - 1800 s; a stored time from hours ago plus 2 x 600 s stays below
            // that, so the clamp lifts it to now - 1800 s.
            System.DateTime earliest = ServerClock.GetNow().AddSeconds((continentData.Continent.GuildDonateMaxCount - donatedIds.Count) * continentData.Continent.GuildDonateCooldown * -1);
            nextDonation = PlayerState.Current.LastGuildDonation.AddSeconds(continentData.Continent.GuildDonateCooldown * donatedIds.Count);
            if (nextDonation < earliest) {
                nextDonation = earliest;
            }
            PlayerState.Current.LastGuildDonation = nextDonation;
            // Request type 0 carries the recorded Alpha values; OnDonateResponse handles the
            // reply.
            new PrimaryRecord().Send(new AlphaRecord(){Type = 0, Ids = donatedIds.ToArray()}).SetCallback(new CommandBase<AlphaRecord, BetaRecord>.Callback(this.OnDonateResponse));
        }
        // Clears the title text that UpdateTitle pushed to the profile.
        guildProfile.SetDonationText(null);
        base._DisposeInternal();
    }
    public static GuildDonationDialog Create(UnityEngine.Rect rect, GuildProfile profile) {
        return Mineria.GUI.UIDialog.CreateDialog<GuildDonationDialog>(DialogHelper.GetRootObject(), MessageFactory.LookupString(1648885934), rect, profile);
    }
    /// <summary>
    /// On success the server time replaces the locally estimated donation time and a summary is
    /// shown; on failure RevertDonations restores the local state.
    /// </summary>
    private void OnDonateResponse(BetaRecord response, PropertyChange change) {
        if (Mineria.Network.BaseResponse.SUCCESS(response)) {
            PlayerState.Current.LastGuildDonation = response.ServerTime;
            ShowDonationSummary();
        } else {
            RevertDonations();
        }
    }
    private sealed partial class ButtonContext {
        /// <summary>
        /// Option this context's Setup and Clicked delegates are bound to; _InitializeDialog
        /// creates one context per option.
        /// </summary>
        internal ResourceAmounts item;
        internal GuildDonationDialog owner;
        public ButtonContext() {
        }
    }
}
