public sealed partial class TroopSelectDialog : GridDialog {
    private HeroCard[] cards;
    /// <summary>
    /// Lists edited in place: an added troop goes into selectedTroops and its count is taken from
    /// the matching availableTroops entry.
    /// </summary>
    private Mineria.Data.ObservableList<ServiceHub.Model.Troop> selectedTroops;
    private Mineria.Data.ObservableList<ServiceHub.Model.Troop> availableTroops;
    private SlotInfo slot;
    /// <summary>
    /// Limit on distinct troop types in selectedTroops, enforced by CanAddTroopType.
    /// </summary>
    private int maxTroopTypes;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ILongSource capacityProvider;
    /// <summary>
    /// At most one slider exists at a time; it is replaced when a different troop type is shown.
    /// </summary>
    private SliderDialog slider;
    public TroopSelectDialog() {
    }
    public ILongSource GetCapacityProvider() {
        return capacityProvider;
    }
    public void SetCapacityProvider(ILongSource provider) {
        capacityProvider = provider;
    }
    protected void _InitializeDialog(SlotInfo slotInfo, Mineria.Data.ObservableList<ServiceHub.Model.Troop> available, Mineria.Data.ObservableList<ServiceHub.Model.Troop> selected, int maxTypes, int dismissLayer) {
        _animation = Mineria.GUI.UIDialog.AnimationType.None;
        _backgroundMode = Mineria.GUI.UIDialog.BackgroundMode.LightDismiss;
        _fullScreenEffect = Mineria.GUI.UIDialog.FullScreenEffect.BottomHalf;
        _lightDismissLayer = dismissLayer;
        slot = slotInfo;
        maxTroopTypes = maxTypes;
        selectedTroops = selected;
        availableTroops = available;
        // One card per available troop, at the same index.
        cards = new HeroCard[available.Count];
        for (int i = 0; i < available.Count; i++) {
            cards[i] = new HeroCard(GetContentRoot(), PlayerState.Current);
            cards[i].SetTroop(available[i]);
            cards[i].AddClickHandler(new System.EventHandler(OnCardClick));
            cards[i].SetHighlighted(false);
            CardAnimator.AnimateIn(cards[i].UIObject, cards[i].UIObject, new UnityEngine.Vector3(-80f, 118f, 0f), i);
        }
        ArrangeControls(cards, 280, 200, 40, 240, 0, 1100);
    }
    /// <summary>
    /// Opens the slider for the first card whose troop has the given type; does nothing if none
    /// matches.
    /// </summary>
    public void SelectTroopByType(int troopType) {
        if (cards != null) {
            for (int i = 0; i < cards.Length; i++) {
                if (cards[i] != null && cards[i].GetTroop() != null && cards[i].GetTroop().Type == troopType) {
                    this.ShowSlider(cards[i]);
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Once selectedTroops holds maxTroopTypes entries, only types already present may grow.
    /// Example: max 3 with types 1, 2 and 3 selected allows 2 but refuses 4.
    /// </summary>
    private bool CanAddTroopType(int troopType) {
        bool allowed;
        allowed = true;
        if (selectedTroops.Count >= maxTroopTypes) {
            allowed = false;
            for (int i = 0; i < selectedTroops.Count; i++) {
                if (selectedTroops[i].Type == troopType) {
                    allowed = true;
                }
            }
        }
        return allowed;
    }
    private void ShowSlider(HeroCard card) {
        TroopSelectDialog.SliderContext context = new TroopSelectDialog.SliderContext();
        context.button = card;
        context.owner = this;
        // Showing the same type again keeps the existing slider and creates no new one.
        if (slider == null || slider.GetTroopType() != context.button.GetTroop().Type) {
            PrefabUtils.ReleaseObject<SliderDialog>(ref slider);
            GridCell troopInfo;
            troopInfo = PlayerState.Current.GetCell(context.button.GetTroop().Type, 0);
            long maxAmount;
            // Units that fit in free space plus those of this type already selected, so the result
            // bounds the type's total. Example: MaxArmySize 100, 40 used, UnitSpace 3 and 5
            // selected give 60 / 3 + 5 = 25; with 10 more available, the next line caps it at 15.
            maxAmount = (slot.MaxArmySize - ServiceHub.Model.Troop.CalculateUnitSpace(selectedTroops, PlayerState.Current)) / troopInfo.UnitSpace + ServiceHub.Model.Troop.GetTroopCountByType(selectedTroops, context.button.GetTroop().Type);
            maxAmount = System.Math.Min(maxAmount, ServiceHub.Model.Troop.GetTroopCountByType(availableTroops, context.button.GetTroop().Type) + ServiceHub.Model.Troop.GetTroopCountByType(selectedTroops, context.button.GetTroop().Type));
            if (GetCapacityProvider() != null) {
                // Same rule for the capacity provider: remaining unit count plus this type's
                // selected count.
                maxAmount = System.Math.Min(maxAmount, GetCapacityProvider().GetValue() - ServiceHub.Model.Troop.CalculateUnitCount((System.Collections.Generic.IList<ServiceHub.Model.Troop>)selectedTroops) + ServiceHub.Model.Troop.GetTroopCountByType(selectedTroops, context.button.GetTroop().Type));
            }
            // Negative results become 0, and a type CanAddTroopType refuses gets 0.
            maxAmount = System.Math.Max(0L, maxAmount);
            if (!CanAddTroopType(context.button.GetTroop().Type)) {
                maxAmount = 0L;
            }
            UnityEngine.Vector3 screenPosition;
            screenPosition = UICamera.currentCamera.WorldToScreenPoint(context.button.UIObject.transform.position) / ScreenInfo.GetPixelsPerUnit();
            // The slider rect is the card background's size, centred on the card's screen position
            // divided by pixels per unit.
            slider = SliderDialog.Create(new UnityEngine.Rect(screenPosition.x - ((UIWidget)context.button.GetBackground()).width / 2, screenPosition.y - ((UIWidget)context.button.GetBackground()).height / 2, (float)((UIWidget)context.button.GetBackground()).width, (float)((UIWidget)context.button.GetBackground()).height), SliderDialog.SliderPosition.SLIDER_TOP, context.button.GetTroop().Type, maxAmount, selectedTroops);
            slider.AddValueChangedHandler(new SliderDialog.ValueChangedHandler(context.OnSliderUpdate));
            // Value changes and closing the slider both go to the same context callback.
            slider.OnDialogClosed += new Mineria.GUI.UIDialog.OnDialogClosedHandler(context.OnSliderUpdate);
        }
    }
    /// <summary>
    /// A tap adds 1; a hold longer than 1 adds up to 10, limited by free space and capacity but
    /// never below 1, and holding also opens the slider. The add must then fit army space, capacity
    /// and the type limit, or the hold is reset.
    /// </summary>
    private void OnCardClick(object sender, System.EventArgs args) {
        HeroCard card;
        card = sender as HeroCard;
        Mineria.GUI.PressAndHold pressAndHold;
        pressAndHold = card.UIObject.GetComponent<Mineria.GUI.PressAndHold>();
        long amount;
        if (card != null && card.GetTroop() != null && card.GetTroop().Amount > 0L) {
            GridCell troopInfo;
            troopInfo = PlayerState.Current.GetCell(card.GetTroop().Type, 0);
            long usedSpace;
            usedSpace = ServiceHub.Model.Troop.CalculateUnitSpace(selectedTroops, PlayerState.Current);
            amount = System.Math.Min(1L, card.GetTroop().Amount);
            if (pressAndHold.TimeElapsed > 1f) {
                amount = System.Math.Min(10L, card.GetTroop().Amount);
                // Example: 95 of 100 used with UnitSpace 3 gives 5 / 3 = 1; at 99 used it gives 0,
                // lifted to 1, and the space check below refuses it.
                amount = System.Math.Min(amount, (slot.MaxArmySize - usedSpace) / troopInfo.UnitSpace);
                if (GetCapacityProvider() != null) {
                    amount = System.Math.Min(amount, GetCapacityProvider().GetValue() - ServiceHub.Model.Troop.CalculateUnitCount((System.Collections.Generic.IList<ServiceHub.Model.Troop>)selectedTroops));
                }
                amount = System.Math.Max(1L, amount);
            }
            if (pressAndHold.IsHolding) {
                ShowSlider(card);
            }
            // Too little army space shows a message with MaxArmySize.
            if (usedSpace + troopInfo.UnitSpace * amount <= slot.MaxArmySize) {
                if (GetCapacityProvider() != null && ServiceHub.Model.Troop.CalculateUnitCount((System.Collections.Generic.IList<ServiceHub.Model.Troop>)selectedTroops) + amount > GetCapacityProvider().GetValue()) {
                    MessageBox2.ShowBriefly(Localization.Get(MessageFactory.LookupString(1648928479)));
                    pressAndHold.Reset();
                } else if (CanAddTroopType(card.GetTroop().Type)) {
                    ServiceHub.Model.Troop troop;
                    troop = new ServiceHub.Model.Troop(){Type = card.GetTroop().Type, Amount = amount, Level = card.GetTroop().Level};
                    ServiceHub.Model.Troop.AddTroop(selectedTroops, troop);
                    // The count leaves the available troop as it enters selectedTroops.
                    card.GetTroop().Amount -= amount;
                } else {
                    pressAndHold.Reset();
                }
            } else {
                MessageBox2.ShowBriefly(TimeFormatter.Format(MessageFactory.LookupString(1648928509), new object[]{slot.MaxArmySize}));
                pressAndHold.Reset();
            }
        }
    }
    /// <summary>
    /// Disposes every card and releases the slider before the base teardown.
    /// </summary>
    protected override void _DestroyDialog() {
        for (int i = 0; i < cards.Length; i++) {
            cards[i].Dispose();
        }
        PrefabUtils.ReleaseObject<SliderDialog>(ref slider);
        base._DestroyDialog();
    }
    public static TroopSelectDialog Create(SlotInfo slotInfo, System.Collections.Generic.IList<ServiceHub.Model.Troop> available, System.Collections.Generic.IList<ServiceHub.Model.Troop> selected, int maxTypes, int dismissLayer) {
        return Mineria.GUI.UIDialog.CreateDialog<TroopSelectDialog>(DialogHelper.GetRootObject(), MessageFactory.LookupString(1648918700), slotInfo, available, selected, maxTypes, dismissLayer);
    }
    private sealed partial class SliderContext {
        internal HeroCard button;
        internal TroopSelectDialog owner;
        public SliderContext() {
        }
    }
}
