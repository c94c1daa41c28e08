/*
 * Drives the troop panel of one building in two modes chosen by TotalTroopsInTraining: while idle,
 * the Options panel lets the player fill up to five slots and recruit, train instantly or, for
 * building type 17, toggle preset creation; while training, the TroopsRecruit panel offers
 * speed-up items and cancelling. _selectedTroops is the shared state: its change events call
 * _updateTroopSlotAmounts, which refreshes the slots and then _updateProgress for costs, capacity
 * and timers. Actions that change the server state call _refreshAvailableTroop, which on a later
 * update closes this dialog and shows a fresh one built from the same _gameCore and _building.
 * _DestroyDialog undoes every subscription and releases the slots and child screens.
 */
using Mineria.Data;
using Mineria.GUI;
using Mineria.Utils;
using ServiceHub.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UnityEngine;

public sealed partial class TroopTrainingDialog : UIDialog, IUpdatable
{
    /// <summary>
    /// Five slot widgets; slot i shows _selectedTroops[i], and slots at or beyond
    /// building.Info.Output are locked.
    /// </summary>
    TroopSlot[] _troopSelectors;
    GameObject _supplyGO;
    UILabel _supplyLabel;
    UISmoothSlider _smoothSlider;
    UILabel _trainingTimeRemaining;
    UILabel _troopSlotsSliderText;
    UISlider _troopSlotsSlider;
    UISprite _troopSlotsProgressSprite;
    UILabel _costInCrystal;
    UILabel _costInMithril;
    UILabel _costInGold;
    UILabel _recruitTimeLabel;
    UILabel _instantCostLabel;
    UISprite _recruitBtn;
    UISprite _instantTrainBtn;
    UISprite _speedUpBtn;

    SlotInfo _gameCore;
    Building _building;
    /// <summary>
    /// While training, this is the building's own Troops list, so edits here act on the queue
    /// itself; while idle, it is a new list owned by the dialog.
    /// </summary>
    ObservableList<ServiceHub.Model.Troop> _selectedTroops;
    /// <summary>
    /// Pool that type-17 preset editing moves units into and out of, filled from
    /// CopyTroops(_gameCore.Troops).
    /// </summary>
    ObservableList<ServiceHub.Model.Troop> _availableTroops;
    TroopSelector _trainingScreen;
    ArmyDeployment _armyScreen;

    bool _createPreset;

    UIDialog _backgroundDismissDialog;

    bool CreatePreset
    {
        get { return _createPreset; }

        // Every assignment also rewrites the ToggleBox label, so setting the same value still
        // refreshes the text.
        set
        {
            _createPreset = value;

            UILabel text =
                DialogObject.GetChild<UILabel>(
                    "ToggleBox",
                    "Type");

            text.text = Localization.Get(_createPreset ? "Creation Type Preset" : "Creation Type Normal");
        }
    }

    UIDialog BackgroundDismissDialog
    {
        get { return _backgroundDismissDialog; }

        // Closes the previous popup before storing the new one; assigning null closes the current
        // one, which _DestroyDialog relies on.
        set
        {
            if (_backgroundDismissDialog != null)
                _backgroundDismissDialog.CloseDialog();
            _backgroundDismissDialog = value;
        }
    }

    /// <summary>
    /// Registered only for building types 7 and 8 when boosted at open time; it refreshes the
    /// building each frame and unregisters itself as soon as the dialog is disposed, the boost ends
    /// or no troops remain, and it is not re-registered until the dialog is reopened.
    /// </summary>
    public void OnUpdate()
    {
        DateTime now = ServerClock.GetTime();

        if (!IsDisposed &&
            _building != null &&
            _building.IsBoostedAt(now) &&
            _building.TotalTroopsInTraining > 0)
        {
            _building.Refresh(now);
        }
        else
        {
            UpdateManager.UnregisterCallback(this, UpdateManager.UpdateGroup.UI);
        }
    }

    protected void _InitializeDialog(SlotInfo gameCore, Building building)
    {
        _backgroundMode = BackgroundMode.LightDismiss;

        _gameCore = gameCore;
        _building = building;
        // Removed again in _DestroyDialog; without that the building would keep calling into a
        // destroyed dialog.
        _building.PropertyChanged += _building_PropertyChanged;

        _selectedTroops =
            _building.TotalTroopsInTraining > 0 ?
            _building.Troops :
            new ObservableList<ServiceHub.Model.Troop>("TroopsSelected", false, true);
        // Collection changes rebuild the slots, while property changes (such as amounts) only
        // recompute costs.
        _selectedTroops.CollectionChanged
            += _selectedTroops_CollectionChanged;
        _selectedTroops.PropertyChanged
            += _selectedTroops_PropertyChanged;

        _availableTroops =
            new ObservableList<ServiceHub.Model.Troop>("TroopsAvailable", false, true);
        _availableTroops.AddRange(
            ServiceHub.Model.Troop.CopyTroops(_gameCore.Troops));

        _smoothSlider =
            DialogObject.GetChild<UISmoothSlider>("Progress");
        _trainingTimeRemaining =
            DialogObject.GetChild<UILabel>("Progress", "Value");
        _supplyGO =
            DialogObject.GetChild("EnergyContainer");
        _supplyLabel =
            _supplyGO.GetChild<UILabel>("Value");
        _troopSlotsSliderText =
            DialogObject.GetChild<UILabel>("TroopsBox", "Value");

        _troopSlotsSlider =
            DialogObject.GetChild<UISlider>("TroopsBox");
        // The slider's foreground sprite is switched between blue and red in _updateProgress.
        _troopSlotsProgressSprite =
            _troopSlotsSlider.foregroundWidget as UISprite;
        _costInCrystal =
            DialogObject.GetChild<UILabel>("CostBox", "CR", "Value");
        _costInMithril =
            DialogObject.GetChild<UILabel>("CostBox", "ML", "Value");
        _costInGold =
            DialogObject.GetChild<UILabel>("CostBox", "GO", "Value");

        _recruitBtn =
            DialogObject.GetChild<UISprite>("BtnStartTrain");
        _speedUpBtn =
            DialogObject.GetChild<UISprite>("BtnAvailTroops");
        _instantTrainBtn =
            DialogObject.GetChild<UISprite>("BtnPresetToggle");
        // The time label belongs to whichever button panel is visible: the recruit button while
        // idle, the speed-up button while training.
        _recruitTimeLabel =
            (_building.TotalTroopsInTraining == 0 ?
                _recruitBtn : _speedUpBtn
            ).GetChild<UILabel>("MatValue");
        _instantCostLabel =
            _instantTrainBtn.GetChild<UILabel>("Amount");

        _troopSelectors = new TroopSlot[5];
        _troopSelectors[0] = new TroopSlot(DialogObject.GetChild("TroopButton1"), _gameCore);
        _troopSelectors[1] = new TroopSlot(DialogObject.GetChild("TroopButton2"), _gameCore);
        _troopSelectors[2] = new TroopSlot(DialogObject.GetChild("TroopButton3"), _gameCore);
        _troopSelectors[3] = new TroopSlot(DialogObject.GetChild("TroopButton4"), _gameCore);
        _troopSelectors[4] = new TroopSlot(DialogObject.GetChild("TroopButton5"), _gameCore);
        for (int i = 0; i < _troopSelectors.Length; i++)
        {
            _troopSelectors[i].AddTroopSelectedEvent(_troopSelector_TroopSelected);
            // Only type-17 buildings allow a slot to remove all units.
            _troopSelectors[i].AllowRemoveAll = _building.BuildingTypeId == 17;
        }

        if (_building.TotalTroopsInTraining == 0)
        {
            // Training not in progress
            DialogObject.GetChild("TroopsRecruit").SetActive(false);

            GameObject troopsBox = DialogObject.GetChild("Options");
            troopsBox.SetActive(true);

            switch (_building.BuildingTypeId)
            {
                case 17:
                    var toggle = troopsBox.GetChild("ToggleBox");
                    toggle.SetActive(true);

                    // The instant button moves to -58 when the preset toggle is shown beside it
                    // and to -280 when the toggle is hidden.
                    _instantTrainBtn.transform.localPosition = new Vector3(-58, 6f, 0);
                    CreatePreset = false;

                    // With no available units the toggle is greyed out and a click only shows the
                    // error, so preset creation cannot start from an empty pool.
                    if (ServiceHub.Model.Troop.CalculateUnitCount(_availableTroops) == 0)
                    {
                        toggle.GetComponent<UISprite>().spriteName = "BtnAlter-X";
                        toggle.GetEventListener().onClick
                            = _ => MessageBox2.ShowBriefly(Localization.Get("CreateTrain_NoTroop_Error"));
                    }
                    else
                    {
                        toggle.GetEventListener().onClick = _togglePresetCreation;
                    }

                    break;

                default:
                    troopsBox
                        .GetChild("ToggleBox")
                        .SetActive(false);

                    _instantTrainBtn
                        .transform
                        .localPosition = new Vector3(-280, 6f, 0);
                    break;
            }

            GameObject recruitBtn =
                troopsBox.GetChild("BtnStartTrain");
            recruitBtn.GetEventListener().onClick = _beginTroopRecruitment;
            recruitBtn
                .GetChild<UILocalize>("Type")
                .key = _building.BuildingTypeId == 17 ? "ButtonName Magic" : "ButtonName Recruit";

            troopsBox
                .GetChild("BtnPresetToggle")
                .GetEventListener()
                .onClick = _instantTrainConfirmation;
        }
        else
        {
            // Training in-progress
            DialogObject
                .GetChild("Options")
                .SetActive(false);

            GameObject trainingBtns = DialogObject.GetChild("TroopsRecruit");
            trainingBtns.SetActive(true);

            trainingBtns
                .GetChild("BtnAvailTroops")
                .GetEventListener()
                .onClick = _showSpeedUpItems;
            trainingBtns
                .GetChild("BtnCancelTrain")
                .GetEventListener()
                .onClick = _cancelTroopRecruitmentConfirmation;

            // Only types 7 and 8 get per-frame refresh, and only if the boost is active at the
            // moment the dialog opens.
            switch (_building.BuildingTypeId)
            {
                case 7:
                case 8:
                    if (_building.IsBoostedAt(ServerClock.GetTime()))
                    {
                        UpdateManager.RegisterCallback(this, UpdateManager.UpdateGroup.UI);
                    }
                    break;
            }
        }
        // Fills the slots and labels once before the first frame, since no change event has fired
        // yet.
        _updateTroopSlotAmounts();
        // Puts the dialog 748 units above the bottom edge; for a screen 1536 units high, y = -768
        // + 748 = -20.
        DialogObject.transform.localPosition =
            new Vector3(0,
                ScreenInfo.GetSize().y / -2f +
                560f + 128f + 60f,
                DialogObject.transform.localPosition.z);

        if (_building.TotalTroopsInTraining == 0)
        {
            // Deferred to a later update so the selection screen opens after this dialog has
            // finished initialising.
            UpdateManager.BeginInvoke(_showPresetSelectionDialog);
        }
    }

    void _refreshAvailableTroop()
    {
        // Deferred because _reopenDialog closes this dialog, which should not happen in the middle
        // of the handler that triggered it.
        UpdateManager.BeginInvoke(_reopenDialog);
    }

    void _instantTrainConfirmation(GameObject obj)
    {
        if (_building != null)
        {
            Cost cost = _building.GetTroopsCost(_selectedTroops);
            // A zero time cost means nothing is selected to train, so no confirmation appears.
            if (cost.costTime > 0)
            {
                long gemCost =
                    PlayerStats.Current.GetTimeGemCost(cost.costTime);
                ConfirmDialog.Show(
                    Localization.Get("_TROOPRECRUITMENT_MAGIC_INITIATE_TITLE"),
                    Localization.Get("_TROOPRECRUITMENT_MAGIC_INITIATE_MESSAGE"),
                    "_TROOPRECRUITMENT_MAGIC_INITIATE_BUTTON_ACCEPT",
                    gemCost).OnConfirm(_instantTrainConfirmed);
            }
        }
    }

    void _showSpeedUpItems(GameObject obj)
    {
        if (_building != null)
        {
            // Converts the button's world position to screen units; the popup is a strip the full
            // screen width, centred horizontally on the button and 120 high, starting 10 below its
            // y.
            Vector3 screenPosition =
                UICamera.current.GetComponent<Camera>().WorldToScreenPoint(obj.transform.position) /
                ScreenInfo.GetPixelsPerUnit();
            Vector2 screenSize = ScreenInfo.GetSize();

            ItemPickerPopup dialog =
                ItemPickerPopup.Show(
                    ItemPickerPopup.Kind.ItemList,
                    LightDismissLayer + 1,
                    new Rect(screenPosition.x - screenSize.x / 2f, screenPosition.y - 10f, screenSize.x, 120f),
                    _building.TotalTrainingReady);
            dialog.SetPickedHandler(item => _speedUpItemSelected(dialog, obj, item));
            // Assigning closes any speed-up popup opened earlier.
            BackgroundDismissDialog = dialog;
        }
    }

    void _troopSelector_TroopSelected(object source, EventArgs e)
    {
        // Slots only react while idle; during training the queue cannot be edited from them.
        if (_building != null && _building.TotalTroopsInTraining == 0)
        {
            TroopSlot selector = source as TroopSlot;

            PressAndHold p =
                selector.ChildGO.GetComponent<PressAndHold>();
            if (selector.SelectedTroopInfo != null)
            {
                // A tap removes one unit (none if the slot is empty); once the hold passes 1
                // second, each event removes up to 10, so a slot of 7 held 1.5 s is emptied in one
                // step.
                long amount = Math.Min(1, selector.SelectedTroopInfo.Amount);
                if (p.TimeElapsed > 1.0f)
                    amount = Math.Min(10, selector.SelectedTroopInfo.Amount);
                // While holding, the open selection screen is told to disable that troop type.
                if (p.IsHolding)
                {
                    if (_building.BuildingTypeId == 17)
                    {
                        if (_armyScreen != null)
                            _armyScreen.DisableDialog(selector.SelectedTroopInfo.Type);
                    }
                    else if (_trainingScreen != null)
                    {
                        _trainingScreen.DisableDialog(
                            selector.SelectedTroopInfo.Type);
                    }
                }
                if (amount > 0)
                {
                    int currentIndex = selector.SelectedTroopInfo.Type;
                    // Removed from the selection; for type 17 the same amount goes back into the
                    // available pool, so units move between lists rather than vanish.
                    ServiceHub.Model.Troop.RemoveTroop(
                        _selectedTroops,
                        new ServiceHub.Model.Troop
                        {
                            Type = currentIndex,
                            Amount = amount
                        }, true);
                    if (_building.BuildingTypeId == 17)
                    {
                        ServiceHub.Model.Troop.AddTroop(
                            _availableTroops,
                            new ServiceHub.Model.Troop
                            {
                                Type = currentIndex,
                                Amount = amount
                            });
                    }
                }
            }
        }
    }

    void _updateProgress()
    {
        if (_building != null && !IsDisposed)
        {
            Cost cost = _building.GetTroopsCost(_selectedTroops);

            // costMetal is shown as crystal, costMineral as mithril and costEnergy as gold, the
            // same pairing used in the resource checks.
            _costInCrystal.text = cost.costMetal.ToString("#,##0");
            _costInMithril.text = cost.costMineral.ToString("#,##0");
            _costInGold.text = cost.costEnergy.ToString("#,##0");

            long spaceUsed =
                ServiceHub.Model.Troop.CalculateUnitSpace(
                    _selectedTroops,
                    _gameCore);

            _troopSlotsSliderText.text =
                string.Format(
                    Localization.Get("CreateTrain_Capacity_Slider_Label"),
                    spaceUsed,
                    _building.Info.Capacity);

            // Fill is space used over capacity, and the bar turns red only when the two are
            // exactly equal.
            _troopSlotsSlider.value =
                (float)spaceUsed / _building.Info.Capacity;

            _troopSlotsProgressSprite.spriteName =
                spaceUsed == _building.Info.Capacity ?
                    "BarRedLine" : "BarBlueLine";

            // Idle: the per-unit progress bar is reset and hidden, and the time and instant-cost
            // labels show the selection's totals.
            if (_building.TotalTroopsInTraining == 0)
            {
                _smoothSlider.Value = 0;
                _smoothSlider.Target = 0;
                _smoothSlider.TargetTime = DateTime.UtcNow;
                _smoothSlider
                    .Slider
                    .foregroundWidget
                    .gameObject
                    .SetActive(false);
                _smoothSlider.gameObject.SetActive(false);

                if (_building.HasEnergyCap)
                {
                    _supplyGO.SetActive(true);
                    // Shows the building's energy cost for the selection's time divided by
                    // GameConstants.TimeToEnergyRatio.
                    _supplyLabel.text =
                        (_building.GetEnergyCost(cost.costTime) /
                        GameConstants.TimeToEnergyRatio).ToString("#,##0");
                }
                else
                {
                    _supplyGO.SetActive(false);
                }

                _trainingTimeRemaining.text =
                    TimeFormatter.FormatTime(0f);

                // Here cost.costTime is formatted as a number of seconds.
                _recruitTimeLabel.text =
                    TimeFormatter.FormatTime((float)cost.costTime);

                _recruitBtn.spriteName =
                    spaceUsed > 0 ? "BtnAlter" : "BtnAlter-X";

                // With no time cost there is nothing to buy, so "∞" is shown and the button is
                // greyed.
                _instantCostLabel.text =
                    cost.costTime > 0 ?
                        PlayerStats.Current.GetTimeGemCost(cost.costTime)
                            .ToString("#,##0") : "∞";

                _instantTrainBtn.spriteName =
                    cost.costTime > 0 ? "CTButton" : "BtnAlter-X";

                // Depths are recomputed after the sprite change so the buttons draw in order.
                DepthSorter.UpdateDepths(_recruitBtn.gameObject);
                DepthSorter.UpdateDepths(_instantTrainBtn.gameObject);
            }
            else
            {
                _smoothSlider
                    .Slider
                    .foregroundWidget
                    .gameObject
                    .SetActive(true);

                // Progress of the current unit is 1 minus remaining over per-unit time, the first
                // queued type's base costTime times TroopTimeCostRatio; 100 s at ratio 0.5 gives
                // 50 s, and 20 s remaining gives 0.6.
                _smoothSlider.Value =
                    1 -
                    (float)(_building.CurrentUnitTrainingTime.TotalSeconds /
                    (_gameCore.GetTroop(_building.Troops[0].Type, 0).Cost.costTime
                    * _building.TroopTimeCostRatio));

                // Target 1 reached at now plus the remaining time, so the bar animates to full
                // exactly when the unit should finish.
                _smoothSlider.Target = 1f;
                _smoothSlider.TargetTime =
                    DateTime.UtcNow.AddSeconds(
                        _building.CurrentUnitTrainingTime.TotalSeconds);

                _smoothSlider.gameObject.SetActive(true);
                _supplyGO.SetActive(false);

                _trainingTimeRemaining.text =
                    TimeFormatter.FormatTime(_building.CurrentUnitTrainingTime);

                _recruitTimeLabel.text =
                    TimeFormatter.FormatTime(_building.TotalTrainingTime);

                DepthSorter.UpdateDepths(_speedUpBtn.gameObject);
            }
        }
    }

    void _updateTroopSlotAmounts()
    {
        if (_building != null && !IsDisposed)
        {
            var building = _building.Info;
            for (int i = 0; i < _troopSelectors.Length; i++)
            {
                // With Output 3, slots 0 to 2 are unlocked and 3 and 4 are locked.
                _troopSelectors[i].IsLocked = i >= building.Output;
            }

            var troopsBox = DialogObject.GetChild<UILabel>("TroopsBoxName");
            switch (_building.BuildingTypeId)
            {
                case 17:
                    troopsBox.text =
                        Localization.Get("ButtonName Magic");
                    break;

                default:
                    troopsBox.text =
                        Localization.Get("ButtonName Recruit");
                    break;
            }

            // Entries beyond the fifth selected troop have no slot and are not displayed.
            for (int i = 0; i < _troopSelectors.Length; i++)
            {
                if (i < _selectedTroops.Count)
                    _troopSelectors[i].SelectedTroopInfo = _selectedTroops[i];
                else
                    _troopSelectors[i].SelectedTroopInfo = null;
            }

            // Emptying the selection also leaves preset mode.
            if (_selectedTroops.Count == 0)
            {
                CreatePreset = false;
            }

            _updateProgress();
        }
    }

    void _selectedTroops_CollectionChanged(object sender, CollectionChangedEventArgs e)
    {
        _updateTroopSlotAmounts();
    }

    void _selectedTroops_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        _updateProgress();
    }

    void _building_PropertyChanged(object source, PropertyChangedEventArgs e)
    {
        PropertyNameCollection properties = new PropertyNameCollection(e);
        // Only training count and time changes need the labels redrawn.
        if (properties.Contains("TotalTroopsInTraining", "GameTime"))
        {
            _updateProgress();
        }

        // Queue changes reopen the whole dialog so both panels and lists are rebuilt.
        if (properties.Contains("TrainingUpdated", "AvailableTrainingUpdated"))
        {
            _refreshAvailableTroop();
        }
    }

    void _beginTroopRecruitment(GameObject obj)
    {
        if (_building != null && ServiceHub.Model.Troop.CalculateUnitCount(_selectedTroops) > 0)
        {
            var cost = _building.GetTroopsCost(_selectedTroops);

            // If any of the three resources falls short, the player is offered the shortfall in
            // gems rounded up; after confirming, _missingResourcesBought gets the same cost and
            // button.
            if (_gameCore.CrystalAvailable < cost.costMetal ||
                 _gameCore.MithrilAvailable < cost.costMineral ||
                 _gameCore.GoldAvailable < cost.costEnergy)
            {
                GoldPurchaseDialog prompt =
                    GoldPurchaseDialog.Show(
                        (long)Math.Ceiling(
                            cost.GetShortfallGemCost(_gameCore)));
                prompt.OnConfirm(() => _missingResourcesBought(cost, obj));
            }
            else
            {
                bool success = true;

                // Type 17 spends resources for the selection while other types begin recruitment;
                // both receive an array snapshot, and the dialog reopens only on success.
                if (_building.BuildingTypeId == 17)
                {
                    success &= _gameCore.SpendResources(
                        _building,
                        _selectedTroops.ToArray());
                }
                else
                {
                    success &= _gameCore.BeginTroopRecruitment(
                          _building,
                          _selectedTroops.ToArray());
                }

                if (success)
                {
                    _refreshAvailableTroop();
                }
            }
        }
    }

    bool _fitsTroopTypeLimit(List<ServiceHub.Model.Troop> temp, ServiceHub.Model.Troop holdingTroop)
    {
        // Counts distinct types across the selection, the pending transfers and the candidate;
        // with Output 2, selection {A} and pending {B}, candidate C makes 3 and fails while
        // candidate A makes 2 and fits.
        HashSet<int> uniqueTroops = new HashSet<int>();
        for (int i = 0; i < _selectedTroops.Count; i++)
        {
            uniqueTroops.Add(_selectedTroops[i].Type);
        }
        for (int i = 0; i < temp.Count; i++)
        {
            uniqueTroops.Add(temp[i].Type);
        }
        uniqueTroops.Add(holdingTroop.Type);

        return uniqueTroops.Count <= _building.Info.Output;
    }

    /// <summary>
    /// Greedy pass over the pool in order: each troop takes as many units as remain after capping
    /// by capacity, gold, crystal, mithril and building energy, each counting the selection plus
    /// earlier transfers. Returns the last error met, or empty if none.
    /// </summary>
    string _setAvailableTroopTransfer(List<ServiceHub.Model.Troop> transferTroops)
    {
        long transferAmount;

        string error = string.Empty;

        for (int i = 0; i < _availableTroops.Count; i++)
        {
            var troopInfo =
                _availableTroops[i].Amount > 0 &&
                _fitsTroopTypeLimit(transferTroops, _availableTroops[i]) ?
                    _gameCore.GetTroop(_availableTroops[i].Type, 0) :
                    null;

            if (troopInfo == null)
                continue;

            long takenSpaced =
                ServiceHub.Model.Troop.CalculateUnitSpace(
                    _selectedTroops,
                    _gameCore) +
                ServiceHub.Model.Troop.CalculateUnitSpace(
                    transferTroops,
                    _gameCore);

            // Capacity cap uses integer division: capacity 100, 70 taken and unit space 4 give 30
            // / 4 = 7.
            transferAmount = _availableTroops[i].Amount;
            transferAmount =
                Math.Min(
                    transferAmount,
                    (_building.Info.Capacity - takenSpaced) /
                    troopInfo.UnitSpace);

            if (transferAmount == 0)
            {
                error =
                    Localization.Get("CreateTrain_NotEnoughCapacity_Error");
            }

            var availableCost =
                _building.GetTroopsCost(_selectedTroops);
            var transferCost =
                _building.GetTroopsCost(transferTroops);
            var singleUnitCost =
                troopInfo.Cost.ScaleBy(
                    _building.TroopResourceCostRatio,
                    _building.TroopTimeCostRatio);

            // Each resource cap applies only when the base cost of that resource is positive and
            // units are still allowed.
            if (troopInfo.Cost.costEnergy > 0 && transferAmount > 0)
            {
                transferAmount =
                    Math.Min(
                        transferAmount,
                        (_gameCore.GoldAvailable -
                        availableCost.costEnergy -
                        transferCost.costEnergy) / singleUnitCost.costEnergy);

                if (transferAmount == 0)
                {
                    error = Localization.Get("CreateTrain_NotEnoughGold_Error");
                }
            }

            if (troopInfo.Cost.costMetal > 0 && transferAmount > 0)
            {
                transferAmount =
                    Math.Min(
                        transferAmount,
                        (_gameCore.CrystalAvailable -
                        availableCost.costMetal -
                        transferCost.costMetal) / singleUnitCost.costMetal);

                if (transferAmount == 0)
                {
                    error = Localization.Get("CreateTrain_NotEnoughCrystal_Error");
                }
            }

            if (troopInfo.Cost.costMineral > 0 && transferAmount > 0)
            {
                transferAmount =
                    Math.Min(
                        transferAmount,
                        (_gameCore.MithrilAvailable -
                        availableCost.costMineral -
                        transferCost.costMineral) / singleUnitCost.costMineral);

                if (transferAmount == 0)
                {
                    error = Localization.Get("CreateTrain_NotEnoughMithril_Error");
                }
            }

            if (troopInfo.Cost.costTime > 0 &&
                transferAmount > 0 &&
                _building.HasEnergyCap)
            {
                // The energy cap is computed in float and truncated back to a whole count.
                transferAmount =
                    (long)Math.Min(
                        (float)transferAmount,
                        (_building.Energy -
                        _building.GetEnergyCost(availableCost.costTime) -
                        _building.GetEnergyCost(transferCost.costTime)) /
                        _building.GetEnergyCost(singleUnitCost.costTime));

                if (transferAmount == 0)
                {
                    error =
                        TimeFormatter.Format(
                            "CreateTrain_NotEnoughEnergy_Error",
                            _building.Info.Name);
                }
            }

            // Clamps negative results, which arise when earlier amounts already exceed a resource,
            // so no negative entry is added.
            transferAmount = Math.Max(0, transferAmount);

            if (transferAmount > 0)
            {
                transferTroops.Add(new ServiceHub.Model.Troop
                {
                    Type = _availableTroops[i].Type,
                    Amount = transferAmount
                });
            }
        }

        return error;
    }

    /// <summary>
    /// Type 17 only. Turning the preset off returns the selection to the pool; turning it on fills
    /// the selection from the pool, and if nothing moved and nothing is selected, it reverts and
    /// shows the error.
    /// </summary>
    void _togglePresetCreation(GameObject obj)
    {
        if (_building != null && _building.BuildingTypeId == 17)
        {
            if (CreatePreset)
            {
                CreatePreset = false;

                if (ServiceHub.Model.Troop.CalculateUnitCount(_selectedTroops) > 0)
                {
                    ServiceHub.Model.Troop.AddTroops(_availableTroops, _selectedTroops);
                    // Clearing fires the collection event, which rebuilds the slots.
                    _selectedTroops.Clear();
                }
            }
            else
            {
                CreatePreset = true;

                List<ServiceHub.Model.Troop> newTroopList = new List<ServiceHub.Model.Troop>();
                string error = _setAvailableTroopTransfer(newTroopList);

                if (ServiceHub.Model.Troop.CalculateUnitCount(newTroopList) > 0)
                {
                    for (int i = 0; i < newTroopList.Count; i++)
                    {
                        ServiceHub.Model.Troop.AddTroop(_selectedTroops, newTroopList[i]);
                        // Each unit added to the selection is taken out of the pool so it cannot
                        // be transferred twice.
                        ServiceHub.Model.Troop.RemoveTroop(
                            _availableTroops,
                            newTroopList[i],
                            false);
                    }
                }
                else if (ServiceHub.Model.Troop.CalculateUnitCount(_selectedTroops) == 0)
                {
                    CreatePreset = false;
                    MessageBox2.ShowBriefly(error);
                }
            }
        }
    }

    void _cancelTroopRecruitmentConfirmation(GameObject obj)
    {
        if (_building != null)
        {
            // Type 17 uses its own message and callback, which move troops back into the army
            // instead.
            switch (_building.BuildingTypeId)
            {
                case 17:
                    ConfirmDialog2.Open(
                        Localization.Get("_TROOPRECRUITMENT_TERMINATE_TITLE"),
                        Localization.Get("_ARMY_TRAINING_TERMINATE_MESSAGE")).SetCallback(_cancelArmyTrainingConfirmed);
                    break;

                default:
                    ConfirmDialog2.Open(
                        Localization.Get("_TROOPRECRUITMENT_TERMINATE_TITLE"),
                        Localization.Get("_TROOPRECRUITMENT_TERMINATE_MESSAGE")).SetCallback(_cancelRecruitmentConfirmed);
                    break;
            }
        }
    }

    protected override void _DestroyDialog()
    {
        // Per-frame updates stop and batched requests are flushed before the building is dropped
        // and its events detached.
        UpdateManager.UnregisterCallback(this, UpdateManager.UpdateGroup.UI);
        RequestBatcher.GetInstance().FlushBatch();

        // Closes any open speed-up popup through the property setter.
        BackgroundDismissDialog = null;
        _gameCore.DropBuilding(_building);

        if (_building != null)
        {
            _building.PropertyChanged -= _building_PropertyChanged;
        }

        if (_selectedTroops != null)
        {
            _selectedTroops.PropertyChanged -= _selectedTroops_PropertyChanged;
            _selectedTroops.CollectionChanged -= _selectedTroops_CollectionChanged;
        }

        // Each slot's event is detached before the slot is released.
        for (int i = 0; i < _troopSelectors.Length; i++)
        {
            _troopSelectors[i].RemoveTroopSelectedEvent(_troopSelector_TroopSelected);
            PrefabUtils.ReleaseObject(ref _troopSelectors[i]);
        }

        PrefabUtils.ReleaseObject(ref _trainingScreen);
        PrefabUtils.ReleaseObject(ref _armyScreen);

        base._DestroyDialog();
    }

    public static TroopTrainingDialog Show(SlotInfo gameCore, Building building)
    {
        // Created under the shared dialog root from the "HealthDialog" prefab.
        return CreateDialog<TroopTrainingDialog>(DialogHelper.GetRootObject(), "HealthDialog", gameCore, building);
    }

    void _showPresetSelectionDialog()
    {
        if (!IsDisposed)
        {
            if (_building.BuildingTypeId == 17)
            {
                // The warning does not block: the deployment screen still opens with an empty
                // pool.
                if (ServiceHub.Model.Troop.CalculateUnitCount(_availableTroops) == 0)
                {
                    MessageBox2.ShowBriefly(Localization.Get("CreateTrain_NoTroop_Error"));
                }

                _armyScreen =
                    ArmyDeployment.Show(
                        _gameCore,
                        _building,
                        _selectedTroops,
                        _availableTroops,
                        _lightDismissLayer);
            }
            else
            {
                _trainingScreen =
                    TroopSelector.Show(
                        _gameCore,
                        _building,
                        _selectedTroops,
                        _lightDismissLayer);
            }
        }
    }

    void _reopenDialog()
    {
        if (!IsDisposed)
        {
            // Closes this instance and shows a new one for the same building; while training, the
            // new dialog is attached to a DialogContext opened for it.
            CloseDialog();
            ClearLightDismissDialogs();

            if (_building.TotalTroopsInTraining == 0)
            {
                Show(_gameCore, _building);
            }
            else
            {
                DialogContext
                    .Open(_gameCore, _building, false)
                    .Attach(Show(_gameCore, _building));
            }
        }
    }

    void _instantTrainConfirmed()
    {
        // Clears the selection only if the preset was applied; the explicit update then redraws
        // the slots.
        if (_gameCore.ApplyArmyPreset(PlayerState.Current, _building, _selectedTroops.ToArray()))
        {
            _selectedTroops.Clear();
            _updateTroopSlotAmounts();
        }
    }

    void _cancelArmyTrainingConfirmed(int opt)
    {
        // Acts only on callback option 0; any other option leaves the queue unchanged.
        if (opt == 0)
        {
            // Iterates over CopyTroops of the selection, which during training is the building's
            // own queue, handing each entry to the transfer call.
            var troopsToTransfer = ServiceHub.Model.Troop.CopyTroops(_selectedTroops);
            for (int i = 0; i < troopsToTransfer.Count; i++)
            {
                _gameCore.TransferTroopToArmy(
                    _building,
                    troopsToTransfer[i]);
            }
            _refreshAvailableTroop();
        }
    }

    void _cancelRecruitmentConfirmed(int opt)
    {
        if (opt == 0)
        {
            // Same as the army case, but each entry goes through TransferArmyToTroop before the
            // dialog reopens.
            var troopsToTransfer = ServiceHub.Model.Troop.CopyTroops(_selectedTroops);
            for (int i = 0; i < troopsToTransfer.Count; i++)
            {
                _gameCore.TransferArmyToTroop(
                    _building,
                    troopsToTransfer[i]);
            }
            _refreshAvailableTroop();
        }
    }
}
