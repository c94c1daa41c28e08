/*
 * A bottom-half dialog for picking troops and sending them from a city slot or from an army
 * already on the map to a target map cell. _InitializeDialog fills two shared ObservableLists:
 * selectedTroops (what will be sent) and availableTroops (what is left), and sets up widgets
 * according to the source type. TroopSelectDialog, card clicks, formations and the fill/clear
 * toggle move amounts between the two lists. Events on selectedTroops then re-run LayoutTroopCards
 * and the label updates. TrySend checks gold, unit count, army size and temple capacity, and
 * SendFromCity or SendArmy then pick a network request by reinforce flag and cell type, sometimes
 * behind a confirm dialog. The dialog closes right after sending, so each reply is handled by a
 * small state object that captured what it needs.
 */
using System;
using System.Collections.Generic;
using Mineria;
using Mineria.Data;
using Mineria.GUI;
using Mineria.Network;
using Mineria.Utils;
using ServiceHub.Model;
using UnityEngine;

public sealed partial class TroopSendDialog : UIDialog, ILongSource {
    /// <summary>
    /// Pool of grid cards, six per row; LayoutTroopCards grows or shrinks it to a whole number of
    /// rows.
    /// </summary>
    private List<HeroCard> troopCards;
    private GameObject troopItemTemplate;
    private UISprite background;
    private TroopSelectDialog troopSelectDialog;
    private UIWidget troopGrid;
    private UIWidget guildContainer;
    private UIWidget formationButtons;
    private UILabel loadLabel;
    private UILabel unitCountLabel;
    private GameObject unitCountObject;
    /// <summary>
    /// Set once at open. It negates the last argument of GetMarchTime and steers which request
    /// SendFromCity and SendArmy choose.
    /// </summary>
    private bool isReinforce;
    /// <summary>
    /// When true, SendGarrison and RaidWithArmy send MarchType 1 instead of 0.
    /// </summary>
    private bool isRally;
    /// <summary>
    /// Set only when the source passed to _InitializeDialog is a SlotInfo; sourceArmy is set only
    /// when it is an Army. Most send and click paths branch on which one is non-null.
    /// </summary>
    private SlotInfo sourceSlot;
    private Army sourceArmy;
    private MapCell targetCell;
    /// <summary>
    /// Computed once in _InitializeDialog from a config table indexed by city hall level. TrySend
    /// and the reply handler read it later.
    /// </summary>
    private int goldCost;
    /// <summary>
    /// Stays zero until OnTempleTroopsLoaded stores the server's count. Capacity checks made before
    /// that reply see only the current selection.
    /// </summary>
    private long templeTroopCount;
    /// <summary>
    /// True means the next toggle click fills the selection, false means it clears it; the flag
    /// flips after every handled click.
    /// </summary>
    private bool fillOnToggle;
    /// <summary>
    /// Troops chosen to send. For a city source, amounts move between this list and
    /// availableTroops, so their totals stay those of the slot plus the hero.
    /// </summary>
    private ObservableList<Troop> selectedTroops;
    private ObservableList<Troop> availableTroops;

    /// <summary>
    /// Returns the live selectedTroops list itself, so callers see and cause later changes.
    /// </summary>
    public ObservableList<Troop> GetGarrisonTroops() {
        return selectedTroops;
    }

    /// <summary>
    /// Returns the live availableTroops list, despite the name.
    /// </summary>
    public ObservableList<Troop> GetSelectedTroops() {
        return availableTroops;
    }

    /// <summary>
    /// Counts only non-hero units, because SplitHero leaves the hero out of the array. A selection
    /// holding just the hero gives 0.
    /// </summary>
    public long CountGarrisonUnits() {
        Troop[] troops;
        SplitHero(selectedTroops, out troops);
        return Troop.CalculateUnitCount(troops);
    }

    /// <summary>
    /// Remaining temple room as far as this dialog knows. Example: cap 1000 with 400 already
    /// stationed gives 600. The current selection is not subtracted. OpenTroopSelect hands this
    /// object to TroopSelectDialog as its capacity provider.
    /// </summary>
    public long GetValue() {
        return targetCell.Info.TempleTroopCap - templeTroopCount;
    }

    /// <summary>
    /// Uses the slot's map point when sending from a city, else the army's current display point.
    /// Returns 0 when neither source is set.
    /// </summary>
    public float GetTravelSeconds() {
        var seconds = 0f;

        if(sourceSlot != null) {
            seconds = (float)PlayerState.Current.GetMarchTime(targetCell.CenterMapPoint, sourceSlot.MapPoint, !isReinforce).TotalSeconds;
        }else if(sourceArmy != null) {
            seconds = (float)PlayerState.Current.GetMarchTime(targetCell.CenterMapPoint, sourceArmy.CurrentDisplayMapPoint, !isReinforce).TotalSeconds;
        }

        return seconds;
    }

    /// <summary>
    /// Same source choice as GetTravelSeconds; false when there is no source.
    /// </summary>
    public bool CrossesTemple() {
        var crosses = false;

        if(sourceSlot != null) {
            crosses = WayPoint.IsPathAcrossTemple(targetCell.CenterMapPoint, sourceSlot.MapPoint);
        }else if(sourceArmy != null) {
            crosses = WayPoint.IsPathAcrossTemple(targetCell.CenterMapPoint, sourceArmy.CurrentDisplayMapPoint);
        }

        return crosses;
    }

    private bool IsGuildTemple() {
        return targetCell.Type == 8 && targetCell.IsOwnedByGuildMember(PlayerState.Current);
    }

    /// <summary>
    /// Both labels are only assigned in the city-slot branch of _InitializeDialog, so for an army
    /// source this does nothing. The hero is excluded from every figure here.
    /// </summary>
    private void UpdateLoadLabels() {
        if(loadLabel != null && unitCountLabel != null) {
            Troop[] troops;
            var hero = SplitHero(selectedTroops, out troops);

            // Type 19 targets show gold load scaled by RankingDecayRate; all other targets show
            // plain resource load.
            if(targetCell.Type == 19) {
                loadLabel.text = string.Format(MessageFactory.LookupString(1648939120), Troop.CalculateGoldLoad(troops, PlayerState.Current) * ConfigData.Current.RankingDecayRate);
            }else {
                loadLabel.text = string.Format(MessageFactory.LookupString(1648939120), Troop.CalculateResourceLoad(troops, PlayerState.Current));
            }

            unitCountLabel.text = string.Format(MessageFactory.LookupString(1648892893), Troop.CalculateUnitSpace(troops, PlayerState.Current), PlayerState.Current.MainCity.MaxArmySize);
            DepthSorter.UpdateDepths(unitCountObject);
        }
    }

    protected void _InitializeDialog(MapCell cell, object source, bool reinforce, bool rally) {
        _animation = AnimationType.None;
        _backgroundMode = BackgroundMode.LightDismiss;
        _fullScreenEffect = FullScreenEffect.BottomHalf;
        // Built before any other step because the layout, labels and event hookups further down
        // all read it.
        selectedTroops = new ObservableList<Troop>(MessageFactory.LookupString(1648928384), false, true);
        availableTroops = new ObservableList<Troop>();
        troopCards = new List<HeroCard>();
        troopItemTemplate = DialogObject.GetChild(MessageFactory.LookupString(1648945608));
        background = DialogObject.GetChild<UISprite>(MessageFactory.LookupString(1648887588));
        troopGrid = DialogObject.GetChild<UIWidget>(MessageFactory.LookupString(1648928437));
        guildContainer = DialogObject.GetChild<UIWidget>(MessageFactory.LookupString(1648928420));
        formationButtons = DialogObject.GetChild<UIWidget>(MessageFactory.LookupString(1648928342));
        // The first toggle click fills the selection.
        fillOnToggle = true;
        targetCell = cell;
        isReinforce = reinforce;
        isRally = rally;

        // For a guild temple, show the capacity panel and ask the server how many troops are
        // already there. The reply arrives later in OnTempleTroopsLoaded.
        if(IsGuildTemple()) {
            guildContainer.gameObject.SetActive(true);
            guildContainer.GetChild<UILabel>(MessageFactory.LookupString(1648886201)).text = TimeFormatter.Format(MessageFactory.LookupString(1648928326), targetCell.Name);
            new UnitTable().Send(new GammaRecord {
                ContinentCode = targetCell.Continent.Code,
                cen = targetCell.X,
                ceo = targetCell.Y
            }).SetCallback(OnTempleTroopsLoaded);
        }else {
            guildContainer.gameObject.SetActive(false);
        }

        if(source is SlotInfo) {
            sourceSlot = source as SlotInfo;

            // The main hero is offered as a pseudo-troop of amount 1, using its HeroId as the
            // type. This only happens when heroes are enabled and the hero is inside the city.
            if(ConfigData.Current.EnableHero && PlayerState.Current.MainHero.IsInsideCity) {
                availableTroops.Add(new Troop {
                    Type = PlayerState.Current.MainHero.HeroId,
                    Level = PlayerState.Current.MainHero.Level,
                    Amount = 1
                });
            }

            for(var i = 0; i < sourceSlot.TroopList.Count; i++) {
                // Slot troops are added through Clone. The slot's own TroopList is trimmed only by
                // GarrisonMarchState after a successful reply.
                availableTroops.Add((Troop)sourceSlot.TroopList[i].Clone());
            }

            // Deferred so the troop picker opens after this setup finishes. OpenTroopSelect checks
            // IsDisposed in case the dialog closed first.
            UpdateManager.BeginInvoke(OpenTroopSelect);
            DialogObject.GetChild<UILabel>(MessageFactory.LookupString(1648892408), MessageFactory.LookupString(1648935345)).text = Localization.Get(MessageFactory.LookupString(1648928274));
            DialogObject.GetChild(MessageFactory.LookupString(1648936596)).SetActive(true);
            DialogObject.GetChild<UILabel>(MessageFactory.LookupString(1648936596), MessageFactory.LookupString(1648886201)).text = Localization.Get(MessageFactory.LookupString(1648950388));
            DialogObject.GetChild(MessageFactory.LookupString(1648928437), MessageFactory.LookupString(1648928311), MessageFactory.LookupString(1648935345)).SetActive(false);

            var info = DialogObject.GetChild(MessageFactory.LookupString(1648928437), MessageFactory.LookupString(1648928311), MessageFactory.LookupString(1648928290));

            // One of two info children is hidden, and loadLabel binds to the other. Which one
            // depends on whether the target is type 19, matching the gold or resource load shown
            // by UpdateLoadLabels.
            if(cell.Type == 19) {
                info.GetChild(MessageFactory.LookupString(1648915679)).SetActive(false);
                loadLabel = info.GetChild<UILabel>(MessageFactory.LookupString(1648890381), MessageFactory.LookupString(1648928303));
            }else {
                info.GetChild(MessageFactory.LookupString(1648890381)).SetActive(false);
                loadLabel = info.GetChild<UILabel>(MessageFactory.LookupString(1648915679), MessageFactory.LookupString(1648929244));
            }

            unitCountObject = DialogObject.GetChild(MessageFactory.LookupString(1648928437), MessageFactory.LookupString(1648928311), MessageFactory.LookupString(1648945496));
            unitCountLabel = unitCountObject.GetChild<UILabel>(MessageFactory.LookupString(1648890905));
            info.SetActive(true);
            unitCountObject.SetActive(true);
            formationButtons.gameObject.SetActive(true);
            UpdateLoadLabels();
        }else if(source is Army) {
            // An army sends as it stands: its hero and troops go straight into the selection and
            // availableTroops stays empty. The toggle and formation buttons are hidden, and
            // OnTroopCardClicked ignores clicks because sourceSlot is null.
            sourceArmy = source as Army;

            if(sourceArmy.Hero != null) {
                selectedTroops.Add(sourceArmy.Hero);
            }

            selectedTroops.AddRange(sourceArmy.Troops);
            DialogObject.GetChild<UILabel>(MessageFactory.LookupString(1648892408), MessageFactory.LookupString(1648935345)).text = string.Format(Localization.Get(MessageFactory.LookupString(1648945563)), sourceArmy.Name);
            DialogObject.GetChild(MessageFactory.LookupString(1648936596)).SetActive(false);
            formationButtons.gameObject.SetActive(false);
        }

        // Default label, kept for reinforcements; the non-reinforce branch replaces it per target
        // kind.
        var buttonText = Localization.Get(MessageFactory.LookupString(1648929228));

        if(reinforce) {
            // Reinforcements price from ResourceTierRewards and other sends from
            // ResourceTierLimits, both indexed by city hall level through GetClampedValue.
            goldCost = (int)ConfigData.GetClampedValue(ConfigData.Current.ResourceTierRewards, (int)PlayerState.Current.MainCity.CityHall.Level);
        }else {
            if(targetCell.IsResource && !targetCell.HasOwner) {
                buttonText = Localization.Get(MessageFactory.LookupString(1648929249));
            }else if(targetCell.Type == 1) {
                buttonText = Localization.Get(MessageFactory.LookupString(1648887583));
            }else {
                buttonText = Localization.Get(MessageFactory.LookupString(1648887659));
            }

            goldCost = (int)ConfigData.GetClampedValue(ConfigData.Current.ResourceTierLimits, (int)PlayerState.Current.MainCity.CityHall.Level);
        }

        // With a cost, the two extra children of the send button are shown and its caption drops
        // 18 units; without one they are hidden and the caption returns to 0.
        if(goldCost > 0) {
            DialogObject.GetChild(MessageFactory.LookupString(1648951185), MessageFactory.LookupString(1648890381)).SetActive(true);
            DialogObject.GetChild(MessageFactory.LookupString(1648951185), MessageFactory.LookupString(1648898131)).SetActive(true);
            DialogObject.GetChild(MessageFactory.LookupString(1648951185), MessageFactory.LookupString(1648886201)).transform.localPosition = new Vector3(0, -18, 0);
            DialogObject.GetChild<UILabel>(MessageFactory.LookupString(1648951185), MessageFactory.LookupString(1648898131)).text = goldCost.ToString(MessageFactory.LookupString(1648886847));
        }else {
            DialogObject.GetChild(MessageFactory.LookupString(1648951185), MessageFactory.LookupString(1648890381)).SetActive(false);
            DialogObject.GetChild(MessageFactory.LookupString(1648951185), MessageFactory.LookupString(1648898131)).SetActive(false);
            DialogObject.GetChild(MessageFactory.LookupString(1648951185), MessageFactory.LookupString(1648886201)).transform.localPosition = new Vector3(0, 0, 0);
        }

        var bonus = BonusCalculator.ReadFraction(19, PlayerState.Current.Bonus);

        // With a travel bonus the label shows two times: base and base × (1 + bonus). Example: 100
        // s with bonus 0.25 shows 100 s and 125 s.
        if(bonus > 0f) {
            var seconds = GetTravelSeconds();
            DialogObject.GetChild<UILabel>(MessageFactory.LookupString(1648928311), MessageFactory.LookupString(1648912465)).text = string.Format(MessageFactory.LookupString(1648929173), TimeFormatter.Format(TimeSpan.FromSeconds((double)seconds)), TimeFormatter.Format(TimeSpan.FromSeconds((double)(seconds * (1f + bonus)))));
        }else {
            DialogObject.GetChild<UILabel>(MessageFactory.LookupString(1648928311), MessageFactory.LookupString(1648912465)).text = TimeFormatter.Format(TimeSpan.FromSeconds(GetTravelSeconds()));
        }

        DialogObject.GetChild<UILabel>(MessageFactory.LookupString(1648951185), MessageFactory.LookupString(1648886201)).text = buttonText;
        DialogObject.GetChild(MessageFactory.LookupString(1648936596)).GetEventListener().onClick = OnToggleAllClicked;
        DialogObject.GetChild(MessageFactory.LookupString(1648928342), MessageFactory.LookupString(1648921924)).GetEventListener().onClick = OnShowFormationClicked;
        DialogObject.GetChild(MessageFactory.LookupString(1648928342), MessageFactory.LookupString(1648929211)).GetEventListener().onClick = OnDefaultFormationClicked;
        DialogObject.GetChild(MessageFactory.LookupString(1648928342), MessageFactory.LookupString(1648929193)).GetEventListener().onClick = OnAttackerFormationClicked;
        DialogObject.GetChild(MessageFactory.LookupString(1648928342), MessageFactory.LookupString(1648929111)).GetEventListener().onClick = OnThirdFormationClicked;
        DialogObject.GetChild(MessageFactory.LookupString(1648951185)).GetEventListener().onClick = OnSendClicked;
        // The army branch added to selectedTroops before the handlers below were attached, so this
        // explicit call is what lays those cards out.
        LayoutTroopCards();
        selectedTroops.CollectionChanged += OnSelectionCollectionChanged;
        selectedTroops.PropertyChanged += OnSelectionPropertyChanged;

        // Deferred so the warning appears after the dialog is built.
        if(CrossesTemple()) {
            UpdateManager.BeginInvoke(ShowTemplePathWarning);
        }
    }

    /// <summary>
    /// Does nothing when no formation is stored for this index. Otherwise everything selected
    /// returns to availableTroops first, so the formation starts from the full pool.
    /// </summary>
    private void ApplyFormation(int formation) {
        var formationTroops = PlayerState.Current.GetTierTroops(formation);

        if(formationTroops != null) {
            for(var i = 0; i < selectedTroops.Count; i++) {
                Troop.AddTroop(availableTroops, selectedTroops[i]);
            }

            selectedTroops.Clear();

            for(var i = 0; i < formationTroops.Length; i++) {
                for(var j = 0; j < availableTroops.Count; j++) {
                    // Only the first available entry of each formation type is used, because of
                    // the break. The amount is capped by what is available. Example: formation
                    // wants 50, 30 available, so 30 move with the available entry's level.
                    if(formationTroops[i].Type == availableTroops[j].Type) {
                        var troop = new Troop {
                            Type = formationTroops[i].Type,
                            Amount = Math.Min(formationTroops[i].Amount, availableTroops[j].Amount),
                            Level = availableTroops[j].Level
                        };
                        Troop.AddTroop(selectedTroops, troop);
                        Troop.RemoveTroop(availableTroops, troop, false);

                        break;
                    }
                }
            }

            LayoutTroopCards();
        }
    }

    /// <summary>
    /// Checks run in order: gold, then source-specific limits. A gold shortfall opens a purchase
    /// dialog, and OnGoldPurchased buys the difference and calls this again.
    /// </summary>
    private void TrySend() {
        if(PlayerState.Current.MainCity.GoldAvailable >= goldCost) {
            if(sourceSlot != null) {
                // A hero alone cannot be sent from a city, because CountGarrisonUnits excludes the
                // hero.
                if(CountGarrisonUnits() > 0) {
                    if(Troop.CalculateUnitSpace(selectedTroops, PlayerState.Current) <= PlayerState.Current.MainCity.MaxArmySize) {
                        // Example: cap 1000, 900 already stationed, 150 selected gives 1050 >
                        // 1000, so the send is refused with the capacity error.
                        if(IsGuildTemple() && Troop.CalculateUnitCount(selectedTroops) + templeTroopCount > targetCell.Info.TempleTroopCap) {
                            MessageBox2.ShowBriefly(ServerErrorCode.ERROR_TEMPLE_EXCEED_TROOP_CAPACITY);
                        }else {
                            SendFromCity();
                        }
                    }else {
                        MessageBox2.ShowUntilTapped(TimeFormatter.Format(MessageFactory.LookupString(1648928509), PlayerState.Current.MainCity.MaxArmySize));
                    }
                }else {
                    MessageBox2.ShowUntilTapped(Localization.Get(MessageFactory.LookupString(1648929093)));
                }
            }else if(sourceArmy != null) {
                if(IsGuildTemple() && Troop.CalculateUnitCount(selectedTroops) + templeTroopCount > targetCell.Info.TempleTroopCap) {
                    MessageBox2.ShowBriefly(ServerErrorCode.ERROR_TEMPLE_EXCEED_TROOP_CAPACITY);
                }else {
                    SendArmy();
                }
            }
        }else {
            // The shortfall, goldCost minus available gold, goes through DimensionHelper.ddx with
            // ReinforceTimeTable and is rounded up for the purchase dialog.
            GoldPurchaseDialog.Show((long)Math.Ceiling(DimensionHelper.ddx(ConfigData.Current.ReinforceTimeTable, goldCost - PlayerState.Current.MainCity.GoldAvailable))).OnConfirm(OnGoldPurchased);
        }
    }

    /// <summary>
    /// Handlers are removed before Clear so the clear does not re-run LayoutTroopCards on cards
    /// about to be disposed. The child picker is closed here too, since it holds the same lists.
    /// </summary>
    protected override void _DestroyDialog() {
        if(selectedTroops != null) {
            selectedTroops.CollectionChanged -= OnSelectionCollectionChanged;
            selectedTroops.PropertyChanged -= OnSelectionPropertyChanged;
            selectedTroops.Clear();
        }

        if(troopSelectDialog != null) {
            troopSelectDialog.CloseDialog();
            troopSelectDialog = null;
        }

        for(var i = 0; i < troopCards.Count; i++) {
            troopCards[i].Dispose();
        }

        troopCards.Clear();
        base._DestroyDialog();
    }

    /// <summary>
    /// An army under attack cannot be sent. Otherwise: reinforce to type 8 confirms then recalls,
    /// other reinforcement raids, an unowned resource is scouted, type 1 confirms then moves, and
    /// anything else moves.
    /// </summary>
    private void SendArmy() {
        if(!MapViewManager.Instance.IsArmyUnderAttack(sourceArmy)) {
            if(isReinforce) {
                if(targetCell.Type == 8) {
                    ConfirmDialogs.Show(targetCell.Info.Name, TimeFormatter.Format(MessageFactory.LookupString(1648929124), targetCell.Info.Name), MessageFactory.LookupString(1648929031), ConfirmRecall);
                }else {
                    RaidWithArmy();
                }
            }else if(targetCell.IsResource && !targetCell.HasOwner) {
                ScoutWithArmy();
            }else if(targetCell.Type == 1) {
                ConfirmDialogs.Show(Localization.Get(MessageFactory.LookupString(1648888176)), Localization.Get(MessageFactory.LookupString(1648929070)), MessageFactory.LookupString(1648928971), ConfirmMove);
            }else {
                MoveArmy();
            }
        }else {
            MessageBox2.ShowBriefly(ServerErrorCode.ERROR_ATTACK_SOURCE_UNDER_ATTACK);
        }
    }

    /// <summary>
    /// The city must not be under attack and must have a free march slot. Example: MaxMarchQueue 3
    /// with 3 armies in the report is refused. Routing mirrors SendArmy, but with the city-side
    /// requests: confirm then attack, garrison, gather, confirm then march, or march.
    /// </summary>
    private void SendFromCity() {
        if(!sourceSlot.IsUnderAttack) {
            if(PlayerState.Current.Report.Armies.Count < PlayerState.Current.MainCity.MaxMarchQueue) {
                if(isReinforce) {
                    if(targetCell.Type == 8) {
                        ConfirmDialogs.Show(targetCell.Info.Name, TimeFormatter.Format(MessageFactory.LookupString(1648929124), targetCell.Info.Name), MessageFactory.LookupString(1648929031), ConfirmAttack);
                    }else {
                        SendGarrison();
                    }
                }else if(targetCell.IsResource && !targetCell.HasOwner) {
                    SendGather();
                }else if(targetCell.Type == 1) {
                    ConfirmDialogs.Show(Localization.Get(MessageFactory.LookupString(1648888176)), Localization.Get(MessageFactory.LookupString(1648929070)), MessageFactory.LookupString(1648928971), ConfirmMarch);
                }else {
                    SendMarch();
                }
            }else {
                MessageBox2.ShowUntilTapped(TimeFormatter.Format(MessageFactory.LookupString(1648928912), PlayerState.Current.MainCity.MaxMarchQueue));
            }
        }else {
            MessageBox2.ShowBriefly(ServerErrorCode.ERROR_ATTACK_SOURCE_UNDER_ATTACK);
        }
    }

    /// <summary>
    /// Places fixed cells at both ends of the route when a request is sent. AddRouteGuides uses the
    /// timed variant and is called from the garrison reply.
    /// </summary>
    public static void AddRouteMarkers(Vector2 from, Vector2 to) {
        MapViewManager.Instance.AddCellAt(from, 11, 2, MessageFactory.LookupString(1648922917));
        MapViewManager.Instance.AddCellAt(to, 11, 2, MessageFactory.LookupString(1648922917));
    }

    public static void AddRouteGuides(Vector2 from, Vector2 to) {
        MapViewManager.Instance.AddTimedCellAt(from, 11, 2, MessageFactory.LookupString(1648922917));
        MapViewManager.Instance.AddTimedCellAt(to, 11, 2, MessageFactory.LookupString(1648922917));
    }

    private bool IsHero(Troop troop) {
        // Hero status is looked up from the grid cell for the troop's type and level.
        return PlayerState.Current.GetCell(troop.Type, troop.Level).IsHero;
    }

    /// <summary>
    /// Returns the hero, or null if none. If several entries count as heroes the last one wins, and
    /// no hero ever appears in the out array.
    /// </summary>
    private Troop SplitHero(IList<Troop> source, out Troop[] troops) {
        var hero = (Troop)null;
        var others = new List<Troop>();

        for(var i = 0; i < source.Count; i++) {
            if(IsHero(source[i])) {
                hero = source[i];
            }else {
                others.Add(source[i]);
            }
        }

        troops = others.ToArray();

        return hero;
    }

    private void SendMarch() {
        Troop[] troops;
        var hero = SplitHero(selectedTroops, out troops);
        SendMarchFromSlot(sourceSlot, hero, troops, targetCell, goldCost, false);
        CloseDialog();
    }

    /// <summary>
    /// Static, and all inputs are copied into the state object, because the reply is handled after
    /// the dialog has closed. MarchType is 2 for priority and 0 otherwise; SendMarch always passes
    /// false.
    /// </summary>
    private static void SendMarchFromSlot(SlotInfo garrison, Troop hero, Troop[] troops, MapCell cell, int cost, bool isPriority) {
        var state = new GarrisonDispatchState();
        state.cell = cell;
        state.cost = cost;
        state.troops = troops;
        state.garrison = garrison;
        state.isPriority = isPriority;
        state.hero = hero;
        // Marks the next sending time before the request; GarrisonMarchState clears it when its
        // reply arrives.
        Army.SetNextArmySendingTime();
        AddRouteMarkers(PlayerState.Current.MainCity.MapLocation, state.cell.CenterMapLocation);
        new MarchClient().Send(new BattleRequestPayload {
            ContinentCode = state.cell.Continent.Code,
            TargetX = state.cell.X,
            TargetY = state.cell.Y,
            lal = state.troops,
            lar = state.hero,
            ArmyName = Army.GetRandomName(),
            MarchType = state.isPriority ? 2 : 0
        }).SetCallback(state.OnReply);
    }

    private void SendAttack() {
        var state = new AttackMarchState();
        state.dialog = this;
        Army.SetNextArmySendingTime();
        AddRouteMarkers(PlayerState.Current.MainCity.MapLocation, targetCell.CenterMapLocation);
        // SplitHero writes the non-hero troops straight into the state object, which the reply
        // handler reads later.
        var hero = SplitHero(selectedTroops, out state.troops);
        var command = new AttackMarchClient().Send(new BattleRequestPayload {
            ContinentCode = targetCell.Continent.Code,
            TargetX = targetCell.X,
            TargetY = targetCell.Y,
            lal = state.troops,
            lar = hero,
            ArmyName = Army.GetRandomName()
        });
        // Combines the handler with the command's existing callback instead of replacing it, so
        // both run on reply.
        command.SetCallback(command.GetCallback() + new CommandBase<BattleRequestPayload, BattleResponsePayload>.Callback(state.OnReply));
        CloseDialog();
    }

    private void SendGather() {
        var state = new GatherMarchState();
        state.dialog = this;
        Army.SetNextArmySendingTime();
        AddRouteMarkers(PlayerState.Current.MainCity.MapLocation, targetCell.CenterMapLocation);
        var hero = SplitHero(selectedTroops, out state.troops);
        var command = new GatherMarchClient().Send(new BattleRequestPayload {
            ContinentCode = targetCell.Continent.Code,
            TargetX = targetCell.X,
            TargetY = targetCell.Y,
            lal = state.troops,
            lar = hero,
            ArmyName = Army.GetRandomName()
        });
        command.SetCallback(command.GetCallback() + new CommandBase<BattleRequestPayload, BattleResponsePayload>.Callback(state.OnReply));
        CloseDialog();
    }

    private void SendGarrison() {
        var state = new GarrisonMarchState();
        state.dialog = this;
        Army.SetNextArmySendingTime();
        AddRouteMarkers(PlayerState.Current.MainCity.MapLocation, targetCell.CenterMapLocation);
        // The same pattern as SendAttack, but the reply goes to
        // GarrisonMarchState.HandleMarchResponse, which updates city state on success.
        var hero = SplitHero(selectedTroops, out state.troops);
        var command = new TaskRequestHandler().Send(new BattleRequestPayload {
            ContinentCode = targetCell.Continent.Code,
            TargetX = targetCell.X,
            TargetY = targetCell.Y,
            lal = state.troops,
            lar = hero,
            ArmyName = Army.GetRandomName(),
            MarchType = isRally ? 1 : 0
        });
        command.SetCallback(command.GetCallback() + new CommandBase<BattleRequestPayload, BattleResponsePayload>.Callback(state.HandleMarchResponse));
        CloseDialog();
    }

    private void MoveArmy() {
        MoveArmyTo(sourceArmy, targetCell, goldCost, false);
        CloseDialog();
    }

    /// <summary>
    /// The route starts at the army's current display location, not the city. Only the army id is
    /// sent; no troop list.
    /// </summary>
    private static void MoveArmyTo(Army army, MapCell cell, int cost, bool isPriority) {
        var state = new ArmyMarchState();
        state.cell = cell;
        state.cost = cost;
        state.isPriority = isPriority;
        state.army = army;
        state.startPosition = state.army.CurrentDisplayLocation;
        AddRouteMarkers(state.startPosition, state.cell.CenterMapLocation);
        new ArmyMarchClient().Send(new BattleRequestPayload {
            SourceArmyId = state.army.ArmyID,
            ContinentCode = state.cell.Continent.Code,
            TargetX = state.cell.X,
            TargetY = state.cell.Y,
            MarchType = state.isPriority ? 2 : 0
        }).SetCallback(state.OnReply);
    }

    private void RecallArmy() {
        var state = new ArmyRecallState();
        state.dialog = this;
        state.startPosition = sourceArmy.CurrentDisplayLocation;
        AddRouteMarkers(state.startPosition, targetCell.CenterMapLocation);
        // Request514Handler is the request used for a reinforcement to a type 8 cell.
        new Request514Handler().Send(new BattleRequestPayload {
            SourceArmyId = sourceArmy.ArmyID,
            ContinentCode = targetCell.Continent.Code,
            TargetX = targetCell.X,
            TargetY = targetCell.Y
        }).SetCallback(state.OnReply);
        CloseDialog();
    }

    private void ScoutWithArmy() {
        var state = new ArmyScoutState();
        state.dialog = this;
        state.startPosition = sourceArmy.CurrentDisplayLocation;
        AddRouteMarkers(state.startPosition, targetCell.CenterMapLocation);
        // Used for unowned resource cells when the source is an army.
        new ActionRequest().Send(new BattleRequestPayload {
            SourceArmyId = sourceArmy.ArmyID,
            ContinentCode = targetCell.Continent.Code,
            TargetX = targetCell.X,
            TargetY = targetCell.Y
        }).SetCallback(state.OnReply);
        CloseDialog();
    }

    private void RaidWithArmy() {
        var state = new RaidMarchState();
        state.dialog = this;
        state.startPosition = sourceArmy.CurrentDisplayLocation;
        AddRouteMarkers(state.startPosition, targetCell.CenterMapLocation);
        // Used for reinforcements to cells other than type 8 when the source is an army. The
        // callback is combined with the existing one, as in SendAttack.
        var command = new AttackRequestBuilder().Send(new BattleRequestPayload {
            ContinentCode = targetCell.Continent.Code,
            TargetX = targetCell.X,
            TargetY = targetCell.Y,
            SourceArmyId = sourceArmy.ArmyID,
            MarchType = isRally ? 1 : 0
        });
        command.SetCallback(command.GetCallback() + new CommandBase<BattleRequestPayload, BattleResponsePayload>.Callback(state.OnReply));
        CloseDialog();
    }

    private void LayoutTroopCards() {
        // Rows = max(1, ceil(count / 6)). Example: 7 troops give 2 rows and 12 cards; 0 troops
        // still give one row of 6 empty cards.
        var rows = (int)Math.Max(1d, Math.Ceiling(selectedTroops.Count / 6d));

        while(troopCards.Count < rows * 6) {
            var card = new HeroCard(troopItemTemplate, PlayerState.Current);
            card.SetShowStats(false);
            ((UIWidget)card.GetWidget()).width = 160;
            ((UIWidget)card.GetWidget()).height = 160;
            card.AddClickHandler(new EventHandler(OnTroopCardClicked));
            troopCards.Add(card);
        }

        while(troopCards.Count > rows * 6) {
            var card = troopCards[troopCards.Count - 1];
            // The handler is detached before Dispose so a disposed card no longer calls
            // OnTroopCardClicked.
            card.RemoveClickHandler(new EventHandler(OnTroopCardClicked));
            card.Dispose();
            troopCards.RemoveAt(troopCards.Count - 1);
        }

        for(var i = 0; i < troopCards.Count; i++) {
            troopCards[i].SetTroop(i < selectedTroops.Count ? selectedTroops[i] : null);
            // Grid spacing is 180 units with the first column at x = -450. Example: index 7 is
            // column 1, row 1, at (-270, -180).
            troopCards[i].UIObject.transform.localPosition = new Vector3(-450 + 180 * (i % 6), -180 * (i / 6), 0);

            // Moves the hero's card content to the first card. Only the cards are swapped;
            // selectedTroops keeps its order.
            if(i < selectedTroops.Count && IsHero(selectedTroops[i]) && i > 0) {
                var troop = troopCards[i].GetTroop();
                troopCards[i].SetTroop(troopCards[0].GetTroop());
                troopCards[0].SetTroop(troop);
            }
        }

        // Height leaves two extra rows for the fixed parts. Example: 1 row gives 540, and the
        // guild panel below adds 130 for 670.
        background.height = troopGrid.height = 180 * (rows + 2);

        if(guildContainer.gameObject.activeSelf) {
            background.height += 130;
            UpdateTempleCapacity();
        }

        if(formationButtons.gameObject.activeSelf) {
            UpdateFormationButtons();
        }

        // Positions the dialog so its lower edge sits 280 units above the bottom of the screen,
        // whatever its height.
        DialogObject.transform.localPosition = new Vector3(0, ScreenInfo.GetSize().y / -2 + 280 + background.height / 2, DialogObject.transform.localPosition.z);
        DepthSorter.UpdateDepths(DialogObject);
    }

    private void UpdateFormationButtons() {
        UpdateFormationButton(0, DialogObject.GetChild<UISprite>(MessageFactory.LookupString(1648928342), MessageFactory.LookupString(1648929211)));
        UpdateFormationButton(1, DialogObject.GetChild<UISprite>(MessageFactory.LookupString(1648928342), MessageFactory.LookupString(1648929193)));
        UpdateFormationButton(2, DialogObject.GetChild<UISprite>(MessageFactory.LookupString(1648928342), MessageFactory.LookupString(1648929111)));
        // The show-formation button is greyed while nothing is selected, matching the guard in
        // OnShowFormationClicked.
        DialogObject.GetChild(MessageFactory.LookupString(1648928342), MessageFactory.LookupString(1648921924)).Grayscale(selectedTroops.Count == 0);
    }

    private void UpdateFormationButton(int formation, UISprite button) {
        Troop[] formationTroops = PlayerState.Current.GetTierTroops(formation);

        // An empty formation slot gets the smaller 110×100 sprite; a stored one gets the 116×106
        // sprite.
        if(formationTroops == null) {
            button.spriteName = MessageFactory.LookupString(1648928950);
            button.width = 110;
            button.height = 100;
        }else {
            button.spriteName = MessageFactory.LookupString(1648899463);
            button.width = 116;
            button.height = 106;
        }
    }

    private void UpdateTempleCapacity() {
        if(guildContainer.gameObject.activeSelf) {
            // Counts the server-reported troops plus the current selection. Example: 600 + 300
            // against a cap of 1000 gives a slider value of 0.9. The sprite switches once the
            // count reaches the cap.
            long count = templeTroopCount + Troop.CalculateUnitCount(selectedTroops);
            guildContainer.GetChild<UILabel>(MessageFactory.LookupString(1648886668), MessageFactory.LookupString(1648890882)).text = string.Format(MessageFactory.LookupString(1648892893), count, targetCell.Info.TempleTroopCap);
            guildContainer.GetChild<UISlider>(MessageFactory.LookupString(1648886668)).value = (float)count / targetCell.Info.TempleTroopCap;
            guildContainer.GetChild<UISprite>(MessageFactory.LookupString(1648886668), MessageFactory.LookupString(1648891746)).spriteName = count < targetCell.Info.TempleTroopCap ? MessageFactory.LookupString(1648941990) : MessageFactory.LookupString(1648891653);
        }
    }

    private void OnTroopCardClicked(object sender, EventArgs args) {
        var card = sender as HeroCard;
        var pressAndHold = card.UIObject.GetComponent<PressAndHold>();

        // Only city-source sends can give troops back. A tap returns 1 unit; with TimeElapsed
        // above 1 each call returns up to 10, capped at the card's amount.
        if(card != null && card.GetTroop() != null && card.GetTroop().Amount > 0 && sourceSlot != null) {
            var amount = Math.Min(1L, card.GetTroop().Amount);

            if(pressAndHold.TimeElapsed > 1) {
                amount = Math.Min(10L, card.GetTroop().Amount);
            }

            if(pressAndHold.IsHolding) {
                // While held, the matching type is also selected in the picker dialog.
                troopSelectDialog.SelectTroopByType(card.GetTroop().Type);
            }

            var troop = new Troop {
                Type = card.GetTroop().Type,
                Amount = amount,
                Level = card.GetTroop().Level
            };
            Troop.AddTroop(availableTroops, troop);
            Troop.RemoveTroop(selectedTroops, troop, true);
        }
    }

    /// <summary>
    /// Any add, remove or clear of the selection rebuilds the grid, which also refreshes temple
    /// capacity and formation buttons.
    /// </summary>
    private void OnSelectionCollectionChanged(object sender, CollectionChangedEventArgs args) {
        LayoutTroopCards();
    }

    /// <summary>
    /// Amount changes inside existing entries only need the numbers refreshed, not a new layout.
    /// </summary>
    private void OnSelectionPropertyChanged(object sender, global::System.ComponentModel.PropertyChangedEventArgs args) {
        UpdateTempleCapacity();
        UpdateLoadLabels();
    }

    public static TroopSendDialog ShowDialog(MapCell cell, object source, bool reinforce, bool rally) {
        return CreateDialog<TroopSendDialog>(DialogHelper.GetRootObject(), MessageFactory.LookupString(1648928938), cell, source, reinforce, rally);
    }

    /// <summary>
    /// Ignored on failure or once the dialog is disposed. On success it hides a panel child, stores
    /// the count and redraws the capacity bar.
    /// </summary>
    private void OnTempleTroopsLoaded(DeltaRecord result, PropertyChange change) {
        if(BaseResponse.SUCCESS(result) && !IsDisposed) {
            guildContainer.GetChild(MessageFactory.LookupString(1648896786)).SetActive(false);
            templeTroopCount = result.Value;
            UpdateTempleCapacity();
        }
    }

    private void OpenTroopSelect() {
        if(!IsDisposed) {
            // Both lists are passed by reference, so the picker's edits reach this dialog through
            // the selectedTroops events.
            troopSelectDialog = TroopSelectDialog.Create(sourceSlot, availableTroops, selectedTroops, ConfigData.Current.RankingWindowHours, _lightDismissLayer);

            if(IsGuildTemple()) {
                troopSelectDialog.SetCapacityProvider(this);
            }
        }
    }

    /// <summary>
    /// Fill works round-robin: each pass adds at most one unit of every available type, and it
    /// stops when space or temple room runs out or a pass adds nothing. The mix stays even instead
    /// of filling with the first type.
    /// </summary>
    private void OnToggleAllClicked(GameObject button) {
        if(sourceSlot != null) {
            if(fillOnToggle) {
                var additions = new List<Troop>();

                for(var i = 0; i < availableTroops.Count; i++) {
                    additions.Add(new Troop {
                        Type = availableTroops[i].Type,
                        Level = availableTroops[i].Level
                    });
                }

                // Free space is the smaller of what the pool holds and the slot's MaxArmySize
                // minus what is already selected.
                long freeSpace = Math.Min(Troop.CalculateUnitSpace(availableTroops, PlayerState.Current), sourceSlot.MaxArmySize - Troop.CalculateUnitSpace(selectedTroops, PlayerState.Current));
                long freeCount = freeSpace;

                if(IsGuildTemple()) {
                    // For a guild temple, the unit count is also capped by remaining temple room
                    // minus the current selection.
                    freeCount = Math.Min(freeCount, targetCell.Info.TempleTroopCap - templeTroopCount - Troop.CalculateUnitCount(selectedTroops));
                }

                var added = true;

                // Example with ample troops: space 5, types needing 1 and 2 space. Pass 1 takes
                // one of each (2 left), pass 2 takes type A (1 left), pass 3 takes A again (0
                // left). Result: A 3, B 1.
                while(freeSpace > 0 && freeCount > 0 && added) {
                    added = false;

                    for(var i = 0; i < availableTroops.Count && freeSpace > 0 && freeCount > 0; i++) {
                        if(availableTroops[i].Amount - additions[i].Amount > 0) {
                            // Unit space is read from the level-0 grid cell of each type, whatever
                            // the troop's level.
                            GridCell unit = PlayerState.Current.GetCell(availableTroops[i].Type, 0);

                            if(freeSpace >= unit.UnitSpace) {
                                freeSpace -= unit.UnitSpace;
                                freeCount -= 1;
                                additions[i].Amount += 1;
                                added = true;
                            }
                        }
                    }
                }

                // additions is index-aligned with availableTroops, so amounts are taken from the
                // same entries they were counted against.
                for(var i = 0; i < additions.Count; i++) {
                    if(additions[i].Amount > 0) {
                        availableTroops[i].Amount -= additions[i].Amount;
                        Troop.AddTroop(selectedTroops, additions[i]);
                    }
                }

                DialogObject.GetChild<UILabel>(MessageFactory.LookupString(1648936596), MessageFactory.LookupString(1648886201)).text = Localization.Get(MessageFactory.LookupString(1648950360));
            }else {
                // Clear puts every selected entry back into the pool before emptying the
                // selection.
                for(var i = 0; i < selectedTroops.Count; i++) {
                    Troop.AddTroop(availableTroops, selectedTroops[i]);
                }

                selectedTroops.Clear();
                DialogObject.GetChild<UILabel>(MessageFactory.LookupString(1648936596), MessageFactory.LookupString(1648886201)).text = Localization.Get(MessageFactory.LookupString(1648950388));
            }

            fillOnToggle = !fillOnToggle;
        }
    }

    private void OnShowFormationClicked(GameObject button) {
        if(selectedTroops.Count > 0) {
            // The popup rect is 220×100, centred on the button's screen position, converted to UI
            // units by dividing by pixels per unit.
            var point = UICamera.current.GetComponent<Camera>().WorldToScreenPoint(button.transform.position) / ScreenInfo.GetPixelsPerUnit();
            // The grid is rebuilt when the formation popup closes.
            TroopDeployDialog.Open(new Rect(point.x - 110, point.y - 50, 220, 100), selectedTroops.ToArray()).OnDialogClosed += OnDeployDialogClosed;
        }
    }

    private void OnDefaultFormationClicked(GameObject button) {
        ApplyFormation(0);
    }

    private void OnAttackerFormationClicked(GameObject button) {
        ApplyFormation(1);
    }

    private void OnThirdFormationClicked(GameObject button) {
        ApplyFormation(2);
    }

    private void OnSendClicked(GameObject button) {
        TrySend();
    }

    private static void ShowTemplePathWarning() {
        MessageBox2.ShowBriefly(Localization.Get(MessageFactory.LookupString(1648928881)));
    }

    private void OnGoldPurchased() {
        // Applies the shortfall through BuyResources before retrying, so the gold check in TrySend can pass
        // this time.
        PlayerState.Current.MainCity.BuyResources(PlayerState.Current, 0, 0, goldCost - PlayerState.Current.MainCity.GoldAvailable);
        TrySend();
    }

    /// <summary>
    /// Confirm callbacks: ConfirmRecall and ConfirmMove are used by SendArmy, ConfirmAttack and
    /// ConfirmMarch by SendFromCity.
    /// </summary>
    private void ConfirmRecall() {
        RecallArmy();
    }

    private void ConfirmMove() {
        MoveArmy();
    }

    private void ConfirmAttack() {
        SendAttack();
    }

    private void ConfirmMarch() {
        SendMarch();
    }

    private void OnDeployDialogClosed(UIDialog dialog) {
        LayoutTroopCards();
    }

    private sealed partial class ArmyMarchState {
        /// <summary>
        /// Holds the inputs MoveArmyTo needs once the dialog is gone.
        /// </summary>
        internal Vector2 startPosition;
        internal MapCell cell;
        internal int cost;
        internal bool isPriority;
        internal Army army;
    }

    private sealed class GarrisonMarchState {
        internal Troop[] troops;
        internal TroopSendDialog dialog;

        /// <summary>
        /// Sending time is cleared and route guides are added whether or not the reply has an
        /// error.
        /// </summary>
        internal void HandleMarchResponse(BattleResponsePayload response, PropertyChange change) {
            Army.ClearNextArmySendingTime();
            AddRouteGuides(PlayerState.Current.MainCity.MapLocation, dialog.targetCell.CenterMapLocation);

            if(response.Error == null) {
                MessageBox2.ShowBriefly(Localization.Get(MessageFactory.LookupString(1648890270)));
                MapViewManager.Instance.RefreshArmyContinent(response.Army);
                PlayerState.Current.Report.PutArmy(response.Army);
                // On success, gold is deducted locally and the sent troops are removed from the
                // slot's list. The hero was never in troops, so it is not removed here.
                PlayerState.Current.MainCity.Gold -= dialog.goldCost;

                for(var i = 0; i < troops.Length; i++) {
                    Troop.RemoveTroop(dialog.sourceSlot.TroopList, troops[i], true);
                }
            }
        }
    }

    private sealed partial class GarrisonDispatchState {
        /// <summary>
        /// Inputs captured by SendMarchFromSlot for its reply handler.
        /// </summary>
        internal MapCell cell;
        internal int cost;
        internal Troop[] troops;
        internal SlotInfo garrison;
        internal bool isPriority;
        internal Troop hero;
    }

    private sealed partial class ArmyScoutState {
        /// <summary>
        /// Start point and dialog reference kept for the scout reply.
        /// </summary>
        internal Vector2 startPosition;
        internal TroopSendDialog dialog;
    }

    private sealed partial class ArmyRecallState {
        /// <summary>
        /// Start point and dialog reference kept for the recall reply.
        /// </summary>
        internal Vector2 startPosition;
        internal TroopSendDialog dialog;
    }

    private sealed partial class GatherMarchState {
        /// <summary>
        /// Non-hero troops written by SendGather through SplitHero.
        /// </summary>
        internal Troop[] troops;
        internal TroopSendDialog dialog;
    }

    private sealed partial class AttackMarchState {
        /// <summary>
        /// Non-hero troops written by SendAttack through SplitHero.
        /// </summary>
        internal Troop[] troops;
        internal TroopSendDialog dialog;
    }

    private sealed partial class RaidMarchState {
        /// <summary>
        /// Start point and dialog reference kept for the raid reply.
        /// </summary>
        internal Vector2 startPosition;
        internal TroopSendDialog dialog;
    }
}
