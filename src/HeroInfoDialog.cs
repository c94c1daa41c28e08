/// <summary>
/// Shows a hero's PvP and monster points, experience and energy bars, level, troop prefab and bonus
/// list inside a hosting full-screen dialog. Show picks or creates the host and creates the dialog
/// with the hero. _InitializeDialog wires the buttons, draws the view through Refresh and
/// subscribes to the hero's PropertyChanged event so that later changes redraw it. The
/// hosted-dialog members hide the view while another dialog replaces it, and restore, retitle and
/// refresh it on GoBack. _DestroyDialog removes the subscription and the row handler and releases
/// the bonus list.
/// </summary>
public sealed class HeroInfoDialog : Mineria.GUI.UIDialog, Mineria.GUI.IHostedDialog, Mineria.GUI.IHostedDialogBackAction, System.IDisposable
{
    /// <summary>
    /// Always lets the host go back, with no extra step.
    /// </summary>
    public bool OnBack(Mineria.GUI.IHostingDialog host_dialog) { return true; }
    /// <summary>
    /// A non-null hosted_dialog means another dialog has taken this one's place, so the view is
    /// only hidden for GoBack to restore. A null value means the dialog is leaving the host, so it
    /// is disposed.
    /// </summary>
    public void OnRemoved(Mineria.GUI.IHostingDialog host_dialog, Mineria.GUI.IHostedDialog hosted_dialog) {
        if (hosted_dialog != null)
            this.DialogObject.SetActive(false);
        else
            ((System.IDisposable) this).Dispose();
    }
    // Mineria.GUI.IHostedDialog implementation.
    public Mineria.GUI.UIDialog Dialog { get { return this; } }
    /// <summary>
    /// Both interface members return this instance, so the dialog serves as its own back action.
    /// </summary>
    public Mineria.GUI.IHostedDialogBackAction BackAction { get { return this; } }
    /// <summary>
    /// Undoes the hiding done in OnRemoved, sets the shared host title again and redraws from the
    /// current hero data before returning itself as the active dialog.
    /// </summary>
    public Mineria.GUI.IHostedDialog GoBack(Mineria.GUI.IHostingDialog host_dialog, Mineria.GUI.IHostedDialog hosted_dialog) {
        this.DialogObject.SetActive(true);
        this._host.Title = Localization.Get(MessageFactory.LookupString(1648924736));
        this.Refresh();
        return this;
    }
    public System.Type DialogType { get { return this.GetType(); } }

    /// <summary>
    /// Set in _InitializeDialog. Refresh reads most of its values from this hero, and the hero's
    /// PropertyChanged event triggers redraws.
    /// </summary>
    private Hero hero;
    private BonusList bonusList;
    /// <summary>
    /// Both static delegates are created on first use and then shared by all instances, since they
    /// point at static methods.
    /// </summary>
    private static UIEventListener.VoidDelegate energyClickHandler;
    private static Callback<ServiceHub.Model.Item> useItemCallback;

    /// <summary>
    /// The buttons and the bonus list are all found below the same three-level child path, so a
    /// change to that prefab path affects each lookup here and in Refresh. Refresh runs before the
    /// PropertyChanged subscription, so the first draw happens directly rather than through the
    /// event.
    /// </summary>
    protected void _InitializeDialog(Hero info) {
        this.hero = info;
        this._host.Title = Localization.Get(MessageFactory.LookupString(1648924736));
        this.bonusList = new BonusList(MineriaExtensions.GetChild<UIWidget>(this.DialogObject, new object[4]{MessageFactory.LookupString(1648894722), MessageFactory.LookupString(1648886767), MessageFactory.LookupString(1648938401), MessageFactory.LookupString(1648896041)}), MessageFactory.LookupString(1648924786));
        // The handler colors each bonus row as it is filled, and the same method is removed again
        // in _DestroyDialog.
        this.bonusList.AddRowHandler(new BonusList.RowFilledHandler(this.UpdateBonusColor));
        MineriaExtensions.GetEventListener(MineriaExtensions.GetChild(this.DialogObject, new object[5]{MessageFactory.LookupString(1648894722), MessageFactory.LookupString(1648886767), MessageFactory.LookupString(1648938401), MessageFactory.LookupString(1648924688), MessageFactory.LookupString(1648924703)})).onClick = new UIEventListener.VoidDelegate(this.OnPvpPointsClicked);
        MineriaExtensions.GetEventListener(MineriaExtensions.GetChild(this.DialogObject, new object[5]{MessageFactory.LookupString(1648894722), MessageFactory.LookupString(1648886767), MessageFactory.LookupString(1648938401), MessageFactory.LookupString(1648924688), MessageFactory.LookupString(1648924681)})).onClick = new UIEventListener.VoidDelegate(this.OnMonsterPointsClicked);
        MineriaExtensions.GetEventListener(MineriaExtensions.GetChild(this.DialogObject, new object[5]{MessageFactory.LookupString(1648894722), MessageFactory.LookupString(1648886767), MessageFactory.LookupString(1648938401), MessageFactory.LookupString(1648899219), MessageFactory.LookupString(1648890988)})).onClick = new UIEventListener.VoidDelegate(this.OnExperienceClicked);
        UIEventListener energy_listener = MineriaExtensions.GetEventListener(MineriaExtensions.GetChild(this.DialogObject, new object[5]{MessageFactory.LookupString(1648894722), MessageFactory.LookupString(1648886767), MessageFactory.LookupString(1648938401), MessageFactory.LookupString(1648947252), MessageFactory.LookupString(1648890988)}));
        if (HeroInfoDialog.energyClickHandler == null)
            HeroInfoDialog.energyClickHandler = new UIEventListener.VoidDelegate(HeroInfoDialog.OnEnergyClicked);
        energy_listener.onClick = HeroInfoDialog.energyClickHandler;
        this.Refresh();
        // Subscribed last. _DestroyDialog removes this handler so the hero's event no longer
        // references the destroyed dialog.
        this.hero.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.OnHeroPropertyChanged);
    }

    /// <summary>
    /// A positive value shows green; zero or a negative value shows light gray.
    /// </summary>
    private void UpdateBonusColor(LabeledControl label, int value) { LabeledControl target = label; UnityEngine.Color color = value > 0 ? DialogHelper.GetGreenColor() : DialogHelper.GetLightGrayColor(); target.SetLabelColor(color); }
    /// <summary>
    /// Only a change to one of the four listed property names redraws the view; the dialog ignores
    /// any other hero change.
    /// </summary>
    private void OnHeroPropertyChanged(object _, System.ComponentModel.PropertyChangedEventArgs a) {
        Mineria.Data.PropertyNameCollection property_names = new Mineria.Data.PropertyNameCollection(a);
        if (property_names.Contains(new object[4]{MessageFactory.LookupString(1648895549), MessageFactory.LookupString(1648924727), MessageFactory.LookupString(1648947252), MessageFactory.LookupString(1648924710)}))
            this.Refresh();
    }
    /// <summary>
    /// Does nothing when the main hero's level is at or above ghi.Length. Refresh uses the same
    /// test to gray out the experience button.
    /// </summary>
    private void ShowExperienceItems(UnityEngine.Rect r) {
        if (PlayerState.Current.MainHero.Level < Maintenance.Current.ghi.Length) {
            System.Collections.Generic.List<ItemOffer> equips = new System.Collections.Generic.List<ItemOffer>();
            // Scans cpm and wraps each qualifying item in an ItemOffer.
            for (int i = 0; i < PlayerState.Current.cpm.Count; ++i) {
                ServiceHub.Model.Item item = PlayerState.Current.cpm[i];
                // An item qualifies only if it is non-null, not expired, has a positive amount and
                // passes both attribute checks.
                if (item != null && !item.IsExpired && (item.Amount > 0 && item.Info.IsAttributeType(2)) && item.Info.AttributeEquals(19, 4))
                    equips.Add(new ItemOffer() {
                        Item = item
                    });
            }
            // If there are offers, a left-side picker opens at r and the picked item goes to
            // UseItem. If there are none, a brief localized message appears instead.
            if (equips.Count > 0) {
                ItemPickerPopup item_picker = ItemPickerPopup.Show(ItemPickerPopup.Kind.Left, equips.ToArray(), 0, r);
                if (HeroInfoDialog.useItemCallback == null)
                    HeroInfoDialog.useItemCallback = new Callback<ServiceHub.Model.Item>(HeroInfoDialog.UseItem);
                item_picker.SetPickedHandler(HeroInfoDialog.useItemCallback);
            }
            else
                MessageBox2.ShowBriefly(Localization.Get(MessageFactory.LookupString(1648925654)));
        }
    }
    /// <summary>
    /// Rebuilds every label, bar and the bonus list from current data, so it can run again whenever
    /// the hero changes. Most values come from the hero field, but the grayscale check and the
    /// bonuses come from the main hero in PlayerState.
    /// </summary>
    private void Refresh() {
        UIProgressBar exp_bar;
        UIWidget hero_view = MineriaExtensions.GetChild<UIWidget>(this.DialogObject, new object[3]{MessageFactory.LookupString(1648894722), MessageFactory.LookupString(1648886767), MessageFactory.LookupString(1648938401)});
        long max_exp;
        UIWidget bottom_ui;
        long cur_exp;
        UIProgressBar energy_bar;
        // The hero view is placed at half the host's view height.
        hero_view.transform.localPosition = new UnityEngine.Vector3(0.0f, this._host.ViewRect.height / 2f, 0.0f);
        MineriaExtensions.GetChild<UILabel>(hero_view, new object[3]{MessageFactory.LookupString(1648924688), MessageFactory.LookupString(1648924703), MessageFactory.LookupString(1648895549)}).text = Localization.Format(MessageFactory.LookupString(1648925647), new object[1]{this.hero.PvPPoints});
        MineriaExtensions.GetChild<UILabel>(hero_view, new object[3]{MessageFactory.LookupString(1648924688), MessageFactory.LookupString(1648924681), MessageFactory.LookupString(1648895549)}).text = Localization.Format(MessageFactory.LookupString(1648925647), new object[1]{this.hero.MonsterPoints});
        exp_bar = MineriaExtensions.GetChild<UIProgressBar>(hero_view, new object[2]{MessageFactory.LookupString(1648899219), MessageFactory.LookupString(1648886668)});
        exp_bar.value = System.Math.Min(1f, (float) this.hero.CurrentLevelExperience / (float) this.hero.NextLevelExperience);
        MineriaExtensions.GetChild<UILabel>(exp_bar, new object[1]{MessageFactory.LookupString(1648912454)}).text = this.hero.Level.ToString();
        // Progress is measured within the current level. With Experience 1500,
        // CurrentLevelExperience 1000 and NextLevelExperience 2000, cur_exp is 500, max_exp is
        // 1000 and the bar shows 0.5.
        cur_exp = this.hero.Experience - this.hero.CurrentLevelExperience;
        max_exp = this.hero.NextLevelExperience - this.hero.CurrentLevelExperience;
        // When the next threshold is not above the current one, the bar is shown full and the
        // label shows total experience instead of a fraction. This branch also keeps the division
        // from using a zero or negative max_exp.
        if (max_exp > 0L) {
            exp_bar.value = (float) cur_exp / (float) max_exp;
            MineriaExtensions.GetChild<UILabel>(exp_bar, new object[1]{MessageFactory.LookupString(1648890882)}).text = string.Format(MessageFactory.LookupString(1648925670), cur_exp, max_exp);
        } else {
            exp_bar.value = 1f;
            MineriaExtensions.GetChild<UILabel>(exp_bar, new object[1]{MessageFactory.LookupString(1648890882)}).text = string.Format(MessageFactory.LookupString(1648939120), this.hero.Experience);
        }
        energy_bar = MineriaExtensions.GetChild<UIProgressBar>(hero_view, new object[2]{MessageFactory.LookupString(1648947252), MessageFactory.LookupString(1648886668)});
        // Energy fills against LevelInfo.jhc, capped at 1. Energy 30 against 20 draws a full bar,
        // while the label still shows both numbers.
        energy_bar.value = System.Math.Min(1f, (float) this.hero.Energy / (float) this.hero.LevelInfo.jhc);
        MineriaExtensions.GetChild<UILabel>(energy_bar, new object[1]{MessageFactory.LookupString(1648890882)}).text = string.Format(MessageFactory.LookupString(1648925670), this.hero.Energy, this.hero.LevelInfo.jhc);
        bottom_ui = MineriaExtensions.GetChild<UIWidget>(this.DialogObject, new object[2]{MessageFactory.LookupString(1648925596), MessageFactory.LookupString(1648945608)});
        MineriaExtensions.GetChild<UILabel>(bottom_ui, new object[2]{MessageFactory.LookupString(1648925580), MessageFactory.LookupString(1648912409)}).text = Localization.Get(MessageFactory.LookupString(1648924736));
        MineriaExtensions.GetChild<UILabel>(bottom_ui, new object[2]{MessageFactory.LookupString(1648925580), MessageFactory.LookupString(1648912454)}).text = TimeFormatter.Format(MessageFactory.LookupString(1648943427), new object[1]{this.hero.Level});
        // The troop view loads the prefab named by the hero's army view info.
        MineriaExtensions.GetChild<Mineria.GUI.UIPrefabLoader>(bottom_ui, new object[1]{MessageFactory.LookupString(1648925580)}).Prefab = this.hero.HeroTroopInfo.ArmyViewInfo.PrefabName;
        // The experience button is grayed once the main hero's level reaches ghi.Length, which
        // matches the check in ShowExperienceItems.
        MineriaExtensions.Grayscale(MineriaExtensions.GetChild(this.DialogObject, new object[5]{MessageFactory.LookupString(1648894722), MessageFactory.LookupString(1648886767), MessageFactory.LookupString(1648938401), MessageFactory.LookupString(1648899219), MessageFactory.LookupString(1648890988)}), PlayerState.Current.MainHero.Level >= Maintenance.Current.ghi.Length);
        this.RefreshBonuses(PlayerState.Current.MainHero.HeroBonus);
    }
    /// <summary>
    /// A null bonus array gives an empty set. Type 2 entries are collected before type 1 entries.
    /// </summary>
    private void RefreshBonuses(int[] bonus) {
        System.Collections.Generic.Dictionary<int, int> genetic_traits = new System.Collections.Generic.Dictionary<int, int>();
        if (bonus != null) {
            this.CollectBonuses(genetic_traits, bonus, 2);
            this.CollectBonuses(genetic_traits, bonus, 1);
        }
        // The attack row is inserted at index 0 after SetBonuses so that it sits above the bonus
        // rows. LayoutRows runs after the insert so the new row is positioned as well.
        this.bonusList.SetBonuses(genetic_traits);
        LabeledControl attack = this.bonusList.CreateRow();
        attack.SetSubtitleText(Localization.Get(MessageFactory.LookupString(1648925631)));
        attack.SetLabelText(PlayerState.Current.MainHero.LevelInfo.jgz.ToString(MessageFactory.LookupString(1648886847)));
        this.bonusList.GetRows().Insert(0, attack);
        this.bonusList.LayoutRows();
    }
    /// <summary>
    /// For each calculator in gmm whose jmm equals bonus_type, maps jmj to generated_traits[jmj].
    /// Entries with jmj 23, 36 or 37 are skipped, and a jmj past the end of the array adds nothing.
    /// Dictionary.Add throws if the same jmj is added twice, including across the two calls from
    /// RefreshBonuses.
    /// </summary>
    private void CollectBonuses(System.Collections.Generic.Dictionary<int, int> genetic_traits, int[] generated_traits, int bonus_type) {
        System.Collections.Generic.IEnumerator<BonusCalculator> enumerator;
        using (enumerator = GuildData.Current.gmm.GetEnumerator()) {
            while (enumerator.MoveNext())
            {
                BonusCalculator attribute = enumerator.Current;
                if (attribute.jmm == bonus_type) {
                    switch (attribute.jmj) {
                        case 36:
                        case 37:
                        case 23:
                            continue;
                    }
                    if (attribute.jmj < generated_traits.Length)
                        genetic_traits.Add(attribute.jmj, generated_traits[attribute.jmj]);
                }
            }
        }
    }

    /// <summary>
    /// Removing a newly built delegate works because delegates with the same target and method
    /// compare equal. All cleanup happens before base._DestroyDialog.
    /// </summary>
    protected override void _DestroyDialog() {
        this.hero.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.OnHeroPropertyChanged);
        this.bonusList.RemoveRowHandler(new BonusList.RowFilledHandler(this.UpdateBonusColor));
        PrefabUtils.ReleaseObject<BonusList>(ref this.bonusList);
        base._DestroyDialog();
    }
    /// <summary>
    /// With no host given, the first open FullScreenDialog is reused if it is an IHostingDialog;
    /// otherwise ShowRed creates a new one. The new dialog is then hosted and returned.
    /// </summary>
    public static HeroInfoDialog Show(Mineria.GUI.IHostingDialog host_dialog, Hero info) {
        if (host_dialog == null)
            host_dialog = Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(ServiceHub.GUI.Dialog.FullScreenDialog)) as Mineria.GUI.IHostingDialog ?? ServiceHub.GUI.Dialog.FullScreenDialog.ShowRed();
        HeroInfoDialog dialog = Mineria.GUI.UIDialog.CreateDialog<HeroInfoDialog>(host_dialog, MessageFactory.LookupString(1648925614), info);
        host_dialog.HostDialog(dialog);
        return dialog;
    }

    /// <summary>
    /// The PvP and monster buttons both open the talent tree on the same host: PvP passes ghk and
    /// 1, monster passes ghl and 2.
    /// </summary>
    private void OnPvpPointsClicked(UnityEngine.GameObject _) {
        TalentTreeDialog.Show(this._host, Maintenance.Current.ghk, this.hero, 1);
    }
    private void OnMonsterPointsClicked(UnityEngine.GameObject _) {
        TalentTreeDialog.Show(this._host, Maintenance.Current.ghl, this.hero, 2);
    }
    private void OnExperienceClicked(UnityEngine.GameObject button) {
        // Converts the button's world position to a screen point and divides it by pixels per
        // unit. The picker rect is offset by +50 in x and -120 in y and is 100 by 100, so a point
        // of (200, 400) gives Rect(250, 280, 100, 100).
        UnityEngine.Vector3 point = UICamera.current.GetComponent<UnityEngine.Camera>().WorldToScreenPoint(button.transform.position) / ScreenInfo.GetPixelsPerUnit();
        this.ShowExperienceItems(new UnityEngine.Rect(point.x + 50f, point.y - 120f, 100f, 100f));
    }

    private static void OnEnergyClicked(UnityEngine.GameObject dummy) {}

    /// <summary>
    /// Uses one unit of the picked item's type for the current player.
    /// </summary>
    private static void UseItem(ServiceHub.Model.Item item) { ServiceHub.Model.Item.UseItem(PlayerState.Current, item.Type, 1); }
}
