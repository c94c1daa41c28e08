public sealed partial class MapCellDialog : Mineria.GUI.UIDialog, IUpdatable {
    /// <summary>
    /// Progress bar shared by the march, gift and temple rows; only one of those rows fills it at a
    /// time, and ClearRows resets it to null.
    /// </summary>
    private UISlider _progressSlider;
    /// <summary>
    /// Harvest bar of a resource row; it is set only when the cell has an army, so
    /// UpdateResourceInfo skips its harvest block when it is null.
    /// </summary>
    private UISlider _harvestSlider;
    /// <summary>
    /// Load bar of a resource row, compared against the army's carrying load; it is null when the
    /// cell has no army.
    /// </summary>
    private UISlider _loadSlider;
    /// <summary>
    /// Text shown on the shared progress bar, either a remaining time or a fixed message.
    /// </summary>
    private UILabel _progressLabel;
    /// <summary>
    /// Title of a temple row, rewritten by UpdateTempleProgress to match whether the temple is
    /// contested or protected.
    /// </summary>
    private UILabel _titleLabel;
    private UILabel _harvestLabel;
    private UILabel _harvestTimeLabel;
    /// <summary>
    /// Inventory text of a resource row; it is set for both the army and no-army row variants, so
    /// UpdateResourceInfo may update it even when the harvest widgets are missing.
    /// </summary>
    private UILabel _inventoryLabel;
    private UILabel _loadLabel;
    /// <summary>
    /// Symbol sprite in a territory or lord row, kept only for cells that pass the throne check.
    /// ClearRows does not reset it.
    /// </summary>
    private UISprite _throneSprite;
    /// <summary>
    /// Map cell this dialog shows; its PropertyChanged event is subscribed during initialization
    /// and unsubscribed on destroy.
    /// </summary>
    private ServiceHub.Model.MapCell _cell;
    /// <summary>
    /// Root sprite of the dialog; every row is created as its child, and its height grows with the
    /// stacked rows.
    /// </summary>
    private UISprite _background;
    /// <summary>
    /// Rows built by the latest Refresh, kept in top-to-bottom order; ClearRows destroys their game
    /// objects and empties the list.
    /// </summary>
    private System.Collections.Generic.List<UIWidget> _rows;

    /// <summary>
    /// Per-frame callback, active only after a Create* method registers the dialog. It updates the
    /// first matching state in a fixed priority: marching army, temple contest or protection, owned
    /// resource, gift cell, throne. When none applies, it rebuilds the dialog through Refresh, and
    /// that rebuild keeps ticking only if a new row registers again.
    /// </summary>
    public void OnUpdate() {
        // Once the dialog is disposed, nothing runs, because the widget fields may point at
        // destroyed rows.
        if (!IsDisposed) {
            if (_cell.Army != null && _cell.Army.IsMarching) {
                UpdateMarchProgress();
            } else if (_cell.IsTempleContested || _cell.IsTempleProtected) {
                UpdateTempleProgress();
            } else if (_cell.HasOwner && _cell.Resource != null) {
                UpdateResourceInfo();
            } else if (_cell.Type == 21) {
                UpdateGiftProgress();
            } else if (_cell.Type == 22 || _cell.IsThrone) {
                UpdateThroneInfo();
            } else {
                Refresh();
            }
        }
    }

    /// <summary>
    /// Sets the base dialog's presentation options, then builds the rows. _background and _rows
    /// must be assigned before Refresh runs, because Refresh lays out children under _background
    /// and fills _rows.
    /// </summary>
    protected void _InitializeDialog(ServiceHub.Model.MapCell cell, int lightDismissLayer) {
        _animation = Mineria.GUI.UIDialog.AnimationType.None;
        _backgroundMode = Mineria.GUI.UIDialog.BackgroundMode.LightDismiss;
        _fullScreenEffect = Mineria.GUI.UIDialog.FullScreenEffect.Disabled;
        _lightDismissLayer = lightDismissLayer;
        _background = MineriaExtensions.GetChild<UISprite>(DialogObject, MessageFactory.LookupString(1648887588));
        _rows = new System.Collections.Generic.List<UIWidget>();
        _cell = cell;
        // Any change to the cell rebuilds the whole dialog instead of patching single widgets, so
        // new states such as a march starting get their own rows.
        _cell.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.OnCellPropertyChanged);
        // Builds the first layout now; later rebuilds come from property changes or from OnUpdate.
        Refresh();
    }

    /// <summary>
    /// Ignores which property changed; every change gets a full rebuild.
    /// </summary>
    private void OnCellPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
        Refresh();
    }

    protected override void _DestroyDialog() {
        // A new delegate built from the same method and target compares equal, so this removes the
        // handler added in _InitializeDialog. After this, the cell no longer calls back into a
        // closed dialog.
        _cell.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.OnCellPropertyChanged);
        // Stops the per-frame callback and destroys the row objects before the base class tears
        // down the dialog.
        ClearRows();
        base._DestroyDialog();
    }

    /// <summary>
    /// Refreshes the temple row that Refresh chose: the contest countdown when contested, otherwise
    /// the protection countdown.
    /// </summary>
    private void UpdateTempleProgress() {
        if (_cell.IsTempleContested) {
            // The title format receives the temple's name as its only argument.
            _titleLabel.text = string.Format(Localization.Get(MessageFactory.LookupString(1648929636)), _cell.Info.Name);
            _progressLabel.text = TimeFormatter.Format((float)_cell.ContestPeriodRemaining);
            // The contest bar fills directly from the cell's elapsed fraction of the contest
            // period.
            _progressSlider.value = _cell.ContestPeriodElapsedPercent;
            (_progressSlider.foregroundWidget as UISprite).spriteName = MessageFactory.LookupString(1648929545);
        } else if (_cell.IsTempleProtected) {
            // Takes the whole seconds left until ProtectedUntil by server time, clamped at zero,
            // so an expired protection gives 0 instead of a negative value.
            long remainingSeconds = (long)System.Math.Max(0d, (_cell.ProtectedUntil - ServerClock.Now()).TotalSeconds);
            // At zero remaining seconds the widgets keep their last values until a property change
            // triggers a rebuild.
            if (remainingSeconds > 0L) {
                _titleLabel.text = string.Format(Localization.Get(MessageFactory.LookupString(1648929591)), _cell.Info.Name);
                _progressLabel.text = TimeFormatter.Format((float)remainingSeconds);
                // The bar fills as protection runs out. For example, 900 seconds left against a
                // TrainingIntervalSeconds of 3600 gives 1 - 0.25 = 0.75.
                _progressSlider.value = 1f - (float)remainingSeconds / (float)ConfigData.Current.TrainingIntervalSeconds;
                (_progressSlider.foregroundWidget as UISprite).spriteName = MessageFactory.LookupString(1648941990);
            }
        }
    }

    /// <summary>
    /// Refreshes the throne symbol in a territory or lord row. It does nothing until a row has
    /// assigned _throneSprite, and nothing when the continent has no season.
    /// </summary>
    private void UpdateThroneInfo() {
        if (_throneSprite != null && _cell != null) {
            if (_cell.Type == 22 || _cell.IsThrone) {
                if (_cell.Continent.Season != null) {
                    _throneSprite.spriteName = MessageFactory.LookupString(1648943188);
                    // A fixed 48 by 68 size replaces whatever size the row prefab gave the symbol
                    // sprite.
                    _throneSprite.width = 48;
                    _throneSprite.height = 68;
                    MineriaExtensions.GetChild<UILocalize>((UnityEngine.MonoBehaviour)_throneSprite, new object[]{MessageFactory.LookupString(1648935345)}).key = MessageFactory.LookupString(1648929498);
                    // While teleport is available, the label counts down to ThroneTeleportTime by
                    // server time; otherwise it shows a fixed localized text.
                    if (_cell.Continent.Season.IsThroneTeleportAvailable) {
                        MineriaExtensions.GetChild<UILabel>((UnityEngine.MonoBehaviour)_throneSprite, new object[]{MessageFactory.LookupString(1648890905)}).text = TimeFormatter.Format(_cell.Continent.Season.ThroneTeleportTime - ServerClock.Now(), TimeFormatter.FormatKind.Default);
                    } else {
                        MineriaExtensions.GetChild<UILabel>((UnityEngine.MonoBehaviour)_throneSprite, new object[]{MessageFactory.LookupString(1648890905)}).text = Localization.Get(MessageFactory.LookupString(1648888897));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts from a fixed message and an empty bar, and replaces both only when a gift is pending
    /// and gift data exists.
    /// </summary>
    private void UpdateGiftProgress() {
        _progressLabel.text = Localization.Get(MessageFactory.LookupString(1648929529));
        _progressSlider.value = 0f;
        if (_cell.IsNextGiftAvailable && _cell.Gift != null) {
            _progressLabel.text = Localization.Format(MessageFactory.LookupString(1648944678), new object[]{TimeFormatter.Format(_cell.Gift.NextGiftWaitSeconds)});
            // Rounds the wait up so the bar never shows a partial second as done. For example, a
            // 29.2 s wait rounds to 30, and with a 120 s cooldown that gives 1 - 30/120 = 0.75.
            _progressSlider.value = 1f - UnityEngine.Mathf.Ceil(_cell.Gift.NextGiftWaitSeconds) / _cell.Gift.Cooldown;
        }
    }

    /// <summary>
    /// Shows the army's remaining march time and its progress along the march.
    /// </summary>
    private void UpdateMarchProgress() {
        _progressLabel.text = string.Format(Localization.Get(MessageFactory.LookupString(1648944678)), TimeFormatter.Format(_cell.Army.RemainingTime));
        // Rounds elapsed time up before dividing. For example, 44.1 s elapsed rounds to 45, and
        // over a 90 s march that gives 0.5.
        _progressSlider.value = UnityEngine.Mathf.Ceil(_cell.Army.ElapsedTime) / _cell.Army.TotalTime;
    }

    /// <summary>
    /// Refreshes a resource row in three independent parts: the harvest bar, the inventory text and
    /// the army load bar. Each part runs only if its widgets exist. amount carries from the harvest
    /// part into the inventory and load parts.
    /// </summary>
    private void UpdateResourceInfo() {
        // amount stays 0 when the harvest block is skipped, so the inventory then shows the full
        // Resource.Inventory.
        long amount = 0L;
        if (_harvestLabel != null && _harvestTimeLabel != null && _harvestSlider != null && _cell.Resource != null && _cell.Army != null) {
            // Truncates the accumulated resource to whole units, for example 3.4 becomes 3.
            amount = (long)_cell.Resource.CalculateAccumulatedResource();
            if (_cell.Type == 19) {
                _harvestLabel.text = string.Empty;
                // For type 19, the bar shows only the fractional part of the accumulated amount.
                // With 3.4 accumulated, the bar shows 0.4 and the label stays empty.
                _harvestSlider.value = _cell.Resource.CalculateAccumulatedResource() - amount;
            } else {
                _harvestLabel.text = string.Format(MessageFactory.LookupString(1648939120), amount);
                // Fills the bar against harvest capacity, with a floor of 1 to avoid dividing by
                // zero. For example, 250 against 1000 gives 0.25, and a capacity of 0 divides by
                // 1.
                _harvestSlider.value = (float)amount / (float)System.Math.Max(1L, _cell.Resource.HarvestCapacity);
            }
            float secondsUntilFull = 0f;
            // Without positive production the time stays 0, so the label is cleared instead of
            // dividing by zero.
            if (_cell.Resource.Production > 0L) {
                // The multiplication by 3600 treats Production as units per hour. For example,
                // capacity 1000 at 500 per hour takes 7200 s, and with the last harvest 1800 s ago
                // that leaves 5400 s.
                secondsUntilFull = (float)(_cell.Resource.HarvestCapacity * 3600f / _cell.Resource.Production - (ServerClock.Now() - _cell.Resource.LastHarvest).TotalSeconds);
            }
            // A non-positive time means the capacity is already reached, so nothing is shown.
            _harvestTimeLabel.text = secondsUntilFull > 0f ? TimeFormatter.Format(secondsUntilFull) : string.Empty;
        }
        if (_inventoryLabel != null) {
            // Deducts the accumulated amount so the inventory excludes what is still being
            // gathered; a cell with no resource shows 0.
            long inventory = _cell.Resource != null ? _cell.Resource.Inventory - amount : 0L;
            _inventoryLabel.text = string.Format(MessageFactory.LookupString(1648939120), inventory);
        }
        if (_loadLabel != null && _loadSlider != null && _cell.Army != null) {
            // For types 6, 7 and 17, amount is replaced by the army's matching resource. For type
            // 19, the army's gems are added to the accumulated amount. Other types keep the
            // accumulated amount.
            switch (_cell.Type) {
            case 6:
                amount = _cell.Army.Crystal;
                break;
            case 7:
                amount = _cell.Army.Mithril;
                break;
            case 17:
                amount = _cell.Army.Gold;
                break;
            case 19:
                amount += _cell.Army.Gem;
                break;
            }
            // Default load for a foreign army is the resource capacity divided by the defense
            // multiplier. An army owned by the current player instead uses its own gold, gem or
            // general resource load.
            float load = _cell.Resource.Capacity / ConfigData.Current.DefenseMultiplier;
            if (_cell.Army.IsOwnedBy(PlayerState.Current)) {
                if (_cell.Type == 17) {
                    load = _cell.Army.GetArmyGoldLoad(PlayerState.Current);
                } else if (_cell.Type == 19) {
                    load = _cell.Army.GetArmyGemLoad(PlayerState.Current);
                } else {
                    load = _cell.Army.GetArmyResourceLoad(PlayerState.Current);
                }
            }
            // A floor of 1 keeps the division below finite when the computed load is zero or
            // fractional.
            load = System.Math.Max(1f, load);
            // For example, 300 carried against a load of 1200 gives a bar at 0.25.
            _loadSlider.value = amount / load;
            // The carried amount is shown as text only for the current player's own army; for
            // others the label is cleared.
            _loadLabel.text = _cell.Army.IsOwnedBy(PlayerState.Current) ? string.Format(MessageFactory.LookupString(1648939120), amount) : string.Empty;
        }
    }

    /// <summary>
    /// Resets the dialog before a rebuild or destroy. It unregisters the per-frame callback,
    /// destroys every row object and nulls the widget fields, so update methods see null for rows
    /// that were not rebuilt.
    /// </summary>
    private void ClearRows() {
        // Unregistering first means a rebuild ticks again only if one of the new rows registers.
        Mineria.Utils.UpdateManager.UnregisterCallback(this, Mineria.Utils.UpdateManager.UpdateGroup.Default);
        for (int i = 0; i < _rows.Count; i++) {
            UnityEngine.Object.Destroy(_rows[i].gameObject);
        }
        _rows.Clear();
        _progressSlider = null;
        _progressLabel = null;
        _titleLabel = null;
        _harvestSlider = null;
        _loadSlider = null;
        _harvestLabel = null;
        _harvestTimeLabel = null;
        _inventoryLabel = null;
        _loadLabel = null;
    }

    /// <summary>
    /// Rebuilds the dialog from the cell's current state. Rows are appended in a fixed order: march
    /// row, resource or loot row, lord, city or territory row, temple rows, gift row. The rows are
    /// then stacked and the dialog is positioned from the total height.
    /// </summary>
    private void Refresh() {
        ClearRows();
        // The header label takes the cell name. Inside a temple area, an unowned cell of type 0
        // later overwrites it.
        MineriaExtensions.GetChild<UILabel>((UnityEngine.MonoBehaviour)_background, new object[]{MessageFactory.LookupString(1648935345)}).text = _cell.Name;
        // The default background sprite. Loot cells, and temples or temple-area cells not held by
        // the player's side, switch it afterwards.
        _background.spriteName = MessageFactory.LookupString(1648925907);
        // A marching army always adds its row first, so it sits at the top.
        if (_cell.Army != null && _cell.Army.IsMarching) {
            _rows.Add(CreateMarchRow());
        }
        switch (_cell.Type) {
        case 6:
            // Types 6, 7, 17 and 19 each get their own resource row, plus the info button that
            // opens a description dialog.
            _rows.Add(CreateCrystalRow());
            ShowInfoButton();
            break;
        case 7:
            _rows.Add(CreateMithrilRow());
            ShowInfoButton();
            break;
        case 17:
            _rows.Add(CreateGoldRow());
            ShowInfoButton();
            break;
        case 19:
            _rows.Add(CreateGemRow());
            ShowInfoButton();
            break;
        case 5:
        case 9:
        case 10:
            _rows.Add(CreateLootRow());
            _background.spriteName = MessageFactory.LookupString(1648925882);
            break;
        }
        // A cell with a lord gets a lord row that depends on the type: temple, gift or plain.
        // Without a lord, type 16 gets a city row and every other type gets a territory row.
        if (_cell.Lord != null) {
            if (_cell.Type == 8) {
                _rows.Add(CreateTempleLordRow());
            } else if (_cell.Type == 21) {
                _rows.Add(CreateGiftLordRow());
            } else {
                _rows.Add(CreateLordRow());
            }
        } else if (_cell.Type == 16) {
            _rows.Add(CreateCityRow());
        } else {
            _rows.Add(CreateTerritoryRow());
        }
        // A temple gets exactly one status row: contested, protected or general info, in that
        // priority.
        if (_cell.Type == 8) {
            if (_cell.IsTempleContested) {
                _rows.Add(CreateTempleContestRow());
            } else if (_cell.IsTempleProtected) {
                _rows.Add(CreateTempleProtectedRow());
            } else {
                _rows.Add(CreateTempleInfoRow());
            }
            // An unowned temple, or one held by another faction, uses the alternative background.
            if (!_cell.HasOwner || _cell.IsOwnedByOtherFaction(PlayerState.Current)) {
                _background.spriteName = MessageFactory.LookupString(1648925882);
            }
        } else if (_cell.IsInsideTempleArea) {
            // Inside a temple area, cells not owned by a guild member of the current player use
            // the alternative background.
            if (!_cell.IsOwnedByGuildMember(PlayerState.Current)) {
                _background.spriteName = MessageFactory.LookupString(1648925882);
            }
            if (_cell.Type == 0 && !_cell.HasOwner) {
                MineriaExtensions.GetChild<UILabel>((UnityEngine.MonoBehaviour)_background, new object[]{MessageFactory.LookupString(1648935345)}).text = Localization.Get(MessageFactory.LookupString(1648929426));
                _rows.Add(CreateTempleAreaRow());
            }
        }
        if (_cell.Type == 21) {
            _rows.Add(CreateGiftRow());
        }
        // The base height of 140 covers the header; each row then adds its own height.
        _background.height = 140;
        // Rows stack downward from y = -100. For example, rows of height 120 and 80 land at -100
        // and -220, and the background grows to 340.
        int rowY = -100;
        for (int i = 0; i < _rows.Count; i++) {
            UnityEngine.Vector3 position = _rows[i].transform.localPosition;
            position.y = rowY;
            _rows[i].transform.localPosition = position;
            rowY -= _rows[i].height;
            _background.height += _rows[i].height;
        }
        // Moves the dialog up by its background height from a point 220 above the bottom of the
        // screen. For example, a 1080 high screen and a 340 background give -540 + 220 + 340 = 20.
        DialogObject.transform.localPosition = new UnityEngine.Vector3(0f, ScreenInfo.GetSize().y / -2f + 220f + _background.height, DialogObject.transform.localPosition.z);
    }

    /// <summary>
    /// Shows the info button on the background and routes its click to OnInfoButtonClick; it is
    /// called only for the four resource types.
    /// </summary>
    private void ShowInfoButton() {
        UnityEngine.GameObject button = MineriaExtensions.GetChild((UnityEngine.MonoBehaviour)_background, new object[]{MessageFactory.LookupString(1648894984)});
        button.SetActive(true);
        MineriaExtensions.GetEventListener(button).onClick = new UIEventListener.VoidDelegate(this.OnInfoButtonClick);
    }

    /// <summary>
    /// Builds the city row from the continent found by the cell's CityID. It shows ruler details
    /// when a complete ruler exists and otherwise collapses the empty sections. Height reductions
    /// are applied here because Refresh stacks rows by their widget height.
    /// </summary>
    private UIWidget CreateCityRow() {
        UnityEngine.GameObject row = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648929461), _background.gameObject);
        UIWidget widget = row.GetComponent<UIWidget>();
        Continent continent = BundleOffer.Current.GetContinent(_cell.CityID);
        // Ruler details need all of these: a ruler with a faction other than -1 that equals its
        // capital faction, a guild, and a non-empty king name.
        if (continent.Ruler != null && continent.Ruler.Faction != -1 && continent.Ruler.Faction == continent.Ruler.CapitalFaction && continent.Ruler.Guild != null && !string.IsNullOrEmpty(continent.Ruler.KingName)) {
            MineriaExtensions.GetChild(row, MessageFactory.LookupString(1648901819)).SetActive(false);
            // The format receives the guild short code and the king name.
            MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648929365), MessageFactory.LookupString(1648894841), MessageFactory.LookupString(1648912409)}).text = string.Format(MessageFactory.LookupString(1648936846), continent.Ruler.Guild.ShortCode, continent.Ruler.KingName);
            MineriaExtensions.GetChild<UISprite>(row, MessageFactory.LookupString(1648899812)).spriteName = PlayerState.GetFactionSymbol(continent.Ruler.Faction);
            MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648899812), MessageFactory.LookupString(1648890905)}).text = PlayerState.GetFactionName(continent.Ruler.Faction);
            UILabel guildLabel = MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648896598), MessageFactory.LookupString(1648890905)});
            guildLabel.text = continent.Ruler.Guild.Name;
            guildLabel.color = UnityEngine.Color.white;
            EmblemPreview emblem = new EmblemPreview(MineriaExtensions.GetChild(row, MessageFactory.LookupString(1648896598)));
            // The guild's packed coat of arms is unpacked before the emblem preview shows it.
            emblem.Show(CoatOfArms.Unpack(continent.Ruler.Guild.CoA));
            // The kingdom age is the server time elapsed since the season started.
            MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648935721), MessageFactory.LookupString(1648890905)}).text = TimeFormatter.Format(ServerClock.Now() - continent.Season.StartTime);
            // With ruler details shown, one section is hidden and the row shrinks by 64.
            widget.height -= 64;
        } else {
            // Without a ruler, three sections are hidden and the row shrinks by 192.
            MineriaExtensions.GetChild(row, MessageFactory.LookupString(1648929365)).SetActive(false);
            MineriaExtensions.GetChild(row, MessageFactory.LookupString(1648896598)).SetActive(false);
            MineriaExtensions.GetChild(row, MessageFactory.LookupString(1648899812)).SetActive(false);
            // The remaining sections move into the places of the hidden ones, so no gap is left.
            MineriaExtensions.GetChild(row, MessageFactory.LookupString(1648901819)).transform.localPosition = MineriaExtensions.GetChild(row, MessageFactory.LookupString(1648929365)).transform.localPosition;
            MineriaExtensions.GetChild(row, MessageFactory.LookupString(1648935721)).transform.localPosition = MineriaExtensions.GetChild(row, MessageFactory.LookupString(1648896598)).transform.localPosition;
            MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648935721), MessageFactory.LookupString(1648890905)}).text = TimeFormatter.Format(ServerClock.Now() - continent.Season.StartTime);
            widget.height -= 192;
        }
        // The config can hide the age section as well, which removes another 64.
        if (ConfigData.Current.HideKingdomAge) {
            MineriaExtensions.GetChild(row, MessageFactory.LookupString(1648935721)).SetActive(false);
            widget.height -= 64;
        }
        return row.GetComponent<UIWidget>();
    }

    /// <summary>
    /// Builds the gift row and binds the shared progress widgets. It fills them once at once and
    /// then registers for per-frame countdown updates.
    /// </summary>
    private UIWidget CreateGiftRow() {
        UnityEngine.GameObject row = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648929345), _background.gameObject);
        MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648941280), MessageFactory.LookupString(1648938410)}).text = Localization.Get(MessageFactory.LookupString(1648929382));
        _progressSlider = MineriaExtensions.GetChild<UISlider>(row, MessageFactory.LookupString(1648886668));
        _progressLabel = MineriaExtensions.GetChild<UILabel>((UnityEngine.MonoBehaviour)_progressSlider, new object[]{MessageFactory.LookupString(1648890882)});
        UpdateGiftProgress();
        Mineria.Utils.UpdateManager.RegisterCallback(this, Mineria.Utils.UpdateManager.UpdateGroup.Default);
        return row.GetComponent<UIWidget>();
    }

    /// <summary>
    /// Builds the march row. An army owned by the current player gets a prefab whose target
    /// coordinates can be clicked to jump there; other armies get a different prefab. Both variants
    /// expose the progress slider.
    /// </summary>
    private UIWidget CreateMarchRow() {
        UnityEngine.GameObject row = null;
        if (_cell.Army.IsOwnedBy(PlayerState.Current)) {
            row = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648929345), _background.gameObject);
            // The target coordinates are wrapped in fixed prefix and suffix strings; FillLordInfo
            // wraps coordinates the same way.
            MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648941280), MessageFactory.LookupString(1648938410)}).text = MessageFactory.LookupString(1648937290) + _cell.Army.Target.Coords + MessageFactory.LookupString(1648937332);
            MineriaExtensions.GetEventListener(MineriaExtensions.GetChild(row, MessageFactory.LookupString(1648941280))).onClick = new UIEventListener.VoidDelegate(OnMarchTargetClick);
        } else {
            row = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648929284), _background.gameObject);
        }
        _progressSlider = MineriaExtensions.GetChild<UISlider>(row, MessageFactory.LookupString(1648886668));
        _progressLabel = MineriaExtensions.GetChild<UILabel>((UnityEngine.MonoBehaviour)_progressSlider, new object[]{MessageFactory.LookupString(1648890882)});
        // Fills the bar once so the first frame is not empty, then registers for per-frame
        // updates.
        UpdateMarchProgress();
        Mineria.Utils.UpdateManager.RegisterCallback(this, Mineria.Utils.UpdateManager.UpdateGroup.Default);
        return row.GetComponent<UIWidget>();
    }

    /// <summary>
    /// A temple on a continent whose season enables the crown war shows a fixed text. Any other
    /// temple shows a format filled with its name, owner title and region title.
    /// </summary>
    private UIWidget CreateTempleInfoRow() {
        if (_cell.Info.IsTemple && _cell.Continent.Season.EnableCrownWar) {
            return CreateTextRow(Localization.Get(MessageFactory.LookupString(1648929319)));
        }
        return CreateTextRow(string.Format(Localization.Get(MessageFactory.LookupString(1648930245)), _cell.Info.Name, _cell.Info.TempleOwnerTitle, _cell.Info.TempleRegionTitle));
    }

    private UIWidget CreateTempleAreaRow() {
        // The text names the temple that owns the cell's section.
        return CreateTextRow(TimeFormatter.Format(MessageFactory.LookupString(1648930279), new object[]{_cell.SectionTempleInfo.Name}));
    }

    /// <summary>
    /// Creates a plain text row whose height fits the rendered text. For example, a printed height
    /// of 56 gives a row of 56 + 72 = 128.
    /// </summary>
    private UIWidget CreateTextRow(string text) {
        UnityEngine.GameObject row = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648930188), _background.gameObject);
        UILabel label = MineriaExtensions.GetChild<UILabel>(row, MessageFactory.LookupString(1648894178));
        label.text = text;
        UIWidget widget = row.GetComponent<UIWidget>();
        widget.height = (int)label.printedSize.y + 72;
        return row.GetComponent<UIWidget>();
    }

    /// <summary>
    /// Builds the protected-temple row and binds the title, slider and label that
    /// UpdateTempleProgress fills every frame.
    /// </summary>
    private UIWidget CreateTempleProtectedRow() {
        UnityEngine.GameObject row = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648930219), _background.gameObject);
        _titleLabel = MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648930125), MessageFactory.LookupString(1648886201)});
        _progressSlider = MineriaExtensions.GetChild<UISlider>(row, MessageFactory.LookupString(1648886668));
        _progressLabel = MineriaExtensions.GetChild<UILabel>((UnityEngine.MonoBehaviour)_progressSlider, new object[]{MessageFactory.LookupString(1648890882)});
        UpdateTempleProgress();
        Mineria.Utils.UpdateManager.RegisterCallback(this, Mineria.Utils.UpdateManager.UpdateGroup.Default);
        return row.GetComponent<UIWidget>();
    }

    /// <summary>
    /// Builds the contested-temple row with a progress bar and a heading. The row's prefab loader
    /// shows a fixed prefab when the owner faction is -1, and the owner's faction icon otherwise.
    /// </summary>
    private UIWidget CreateTempleContestRow() {
        UnityEngine.GameObject row = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648930168), _background.gameObject);
        _titleLabel = MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648930125), MessageFactory.LookupString(1648886201)});
        _progressSlider = MineriaExtensions.GetChild<UISlider>(row, MessageFactory.LookupString(1648886668));
        _progressLabel = MineriaExtensions.GetChild<UILabel>((UnityEngine.MonoBehaviour)_progressSlider, new object[]{MessageFactory.LookupString(1648890882)});
        MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648930125), MessageFactory.LookupString(1648894178)}).text = string.Format(Localization.Get(MessageFactory.LookupString(1648930074)), _cell.Info.Name);
        if (_cell.OwnerFaction == -1) {
            row.GetComponent<Mineria.GUI.UIPrefabLoader>().Prefab = MessageFactory.LookupString(1648930111);
        } else {
            row.GetComponent<Mineria.GUI.UIPrefabLoader>().Prefab = PlayerState.GetFactionIconPrefab(_cell.OwnerFaction);
        }
        UpdateTempleProgress();
        Mineria.Utils.UpdateManager.RegisterCallback(this, Mineria.Utils.UpdateManager.UpdateGroup.Default);
        return row.GetComponent<UIWidget>();
    }

    /// <summary>
    /// Builds the row for type 6. Without an army, a smaller prefab shows only the inventory. With
    /// an army, a prefab with harvest and load bars is used and its widgets are bound. The resource
    /// icon sprite is set in both variants.
    /// </summary>
    private UIWidget CreateCrystalRow() {
        UnityEngine.GameObject row = null;
        if (_cell.Army == null) {
            row = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648930006), _background.gameObject);
            MineriaExtensions.GetChild<UISprite>(row, new object[]{MessageFactory.LookupString(1648930041), MessageFactory.LookupString(1648891477)}).spriteName = MessageFactory.LookupString(1648942975);
        } else {
            row = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648930025), _background.gameObject);
            MineriaExtensions.GetChild<UISprite>(row, new object[]{MessageFactory.LookupString(1648930041), MessageFactory.LookupString(1648891477)}).spriteName = MessageFactory.LookupString(1648942975);
            MineriaExtensions.GetChild<Mineria.GUI.UIPrefabLoader>(row, MessageFactory.LookupString(1648929969)).Prefab = MessageFactory.LookupString(1648929983);
            MineriaExtensions.GetChild<UISprite>(row, new object[]{MessageFactory.LookupString(1648929969), MessageFactory.LookupString(1648891746)}).spriteName = MessageFactory.LookupString(1648941958);
            MineriaExtensions.GetChild<UISprite>(row, new object[]{MessageFactory.LookupString(1648928290), MessageFactory.LookupString(1648891746)}).spriteName = MessageFactory.LookupString(1648941958);
            _loadLabel = MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648928290), MessageFactory.LookupString(1648890882)});
            _loadSlider = MineriaExtensions.GetChild<UISlider>(row, MessageFactory.LookupString(1648928290));
            _harvestLabel = MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648929969), MessageFactory.LookupString(1648890882)});
            _harvestTimeLabel = MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648929969), MessageFactory.LookupString(1648912465)});
            _harvestSlider = MineriaExtensions.GetChild<UISlider>(row, MessageFactory.LookupString(1648929969));
        }
        // Bound in both variants, so the inventory text is always refreshed.
        _inventoryLabel = MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648930041), MessageFactory.LookupString(1648890882)});
        UpdateResourceInfo();
        // Only owned cells tick per frame, matching the condition in OnUpdate that picks
        // UpdateResourceInfo.
        if (_cell.HasOwner) {
            Mineria.Utils.UpdateManager.RegisterCallback(this, Mineria.Utils.UpdateManager.UpdateGroup.Default);
        }
        return row.GetComponent<UIWidget>();
    }

    /// <summary>
    /// Builds the row for type 7 the same way as CreateCrystalRow, with its own icon and sprites.
    /// </summary>
    private UIWidget CreateMithrilRow() {
        UnityEngine.GameObject row = null;
        if (_cell.Army == null) {
            row = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648930006), _background.gameObject);
            MineriaExtensions.GetChild<UISprite>(row, new object[]{MessageFactory.LookupString(1648930041), MessageFactory.LookupString(1648891477)}).spriteName = MessageFactory.LookupString(1648942870);
        } else {
            row = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648930025), _background.gameObject);
            MineriaExtensions.GetChild<UISprite>(row, new object[]{MessageFactory.LookupString(1648930041), MessageFactory.LookupString(1648891477)}).spriteName = MessageFactory.LookupString(1648942870);
            MineriaExtensions.GetChild<Mineria.GUI.UIPrefabLoader>(row, MessageFactory.LookupString(1648929969)).Prefab = MessageFactory.LookupString(1648929885);
            MineriaExtensions.GetChild<UISprite>(row, new object[]{MessageFactory.LookupString(1648929969), MessageFactory.LookupString(1648891746)}).spriteName = MessageFactory.LookupString(1648941990);
            MineriaExtensions.GetChild<UISprite>(row, new object[]{MessageFactory.LookupString(1648928290), MessageFactory.LookupString(1648891746)}).spriteName = MessageFactory.LookupString(1648941990);
            _loadLabel = MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648928290), MessageFactory.LookupString(1648890882)});
            _loadSlider = MineriaExtensions.GetChild<UISlider>(row, MessageFactory.LookupString(1648928290));
            _harvestLabel = MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648929969), MessageFactory.LookupString(1648890882)});
            _harvestTimeLabel = MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648929969), MessageFactory.LookupString(1648912465)});
            _harvestSlider = MineriaExtensions.GetChild<UISlider>(row, MessageFactory.LookupString(1648929969));
        }
        _inventoryLabel = MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648930041), MessageFactory.LookupString(1648890882)});
        UpdateResourceInfo();
        if (_cell.HasOwner) {
            Mineria.Utils.UpdateManager.RegisterCallback(this, Mineria.Utils.UpdateManager.UpdateGroup.Default);
        }
        return row.GetComponent<UIWidget>();
    }

    /// <summary>
    /// Builds the row for type 17 the same way as CreateCrystalRow. The icon loader also gets a
    /// fixed offset and a 120 by 120 size.
    /// </summary>
    private UIWidget CreateGoldRow() {
        UnityEngine.GameObject row = null;
        if (_cell.Army == null) {
            row = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648930006), _background.gameObject);
            MineriaExtensions.GetChild<UISprite>(row, new object[]{MessageFactory.LookupString(1648930041), MessageFactory.LookupString(1648891477)}).spriteName = MessageFactory.LookupString(1648942897);
        } else {
            row = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648930025), _background.gameObject);
            MineriaExtensions.GetChild<UISprite>(row, new object[]{MessageFactory.LookupString(1648930041), MessageFactory.LookupString(1648891477)}).spriteName = MessageFactory.LookupString(1648942897);
            Mineria.GUI.UIPrefabLoader iconLoader = MineriaExtensions.GetChild<Mineria.GUI.UIPrefabLoader>(row, MessageFactory.LookupString(1648929969));
            iconLoader.Offset.x = 24f;
            iconLoader.Offset.y = 10f;
            iconLoader.Width = iconLoader.Height = 120;
            iconLoader.Prefab = MessageFactory.LookupString(1648929910);
            MineriaExtensions.GetChild<UISprite>(row, new object[]{MessageFactory.LookupString(1648929969), MessageFactory.LookupString(1648891746)}).spriteName = MessageFactory.LookupString(1648941911);
            MineriaExtensions.GetChild<UISprite>(row, new object[]{MessageFactory.LookupString(1648928290), MessageFactory.LookupString(1648891746)}).spriteName = MessageFactory.LookupString(1648941911);
            _loadLabel = MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648928290), MessageFactory.LookupString(1648890882)});
            _loadSlider = MineriaExtensions.GetChild<UISlider>(row, MessageFactory.LookupString(1648928290));
            _harvestLabel = MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648929969), MessageFactory.LookupString(1648890882)});
            _harvestTimeLabel = MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648929969), MessageFactory.LookupString(1648912465)});
            _harvestSlider = MineriaExtensions.GetChild<UISlider>(row, MessageFactory.LookupString(1648929969));
        }
        _inventoryLabel = MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648930041), MessageFactory.LookupString(1648890882)});
        UpdateResourceInfo();
        if (_cell.HasOwner) {
            Mineria.Utils.UpdateManager.RegisterCallback(this, Mineria.Utils.UpdateManager.UpdateGroup.Default);
        }
        return row.GetComponent<UIWidget>();
    }

    /// <summary>
    /// Builds the row for type 19 the same way as CreateCrystalRow. The icon loader gets a fixed
    /// size of 120 by 74.
    /// </summary>
    private UIWidget CreateGemRow() {
        UnityEngine.GameObject row = null;
        if (_cell.Army == null) {
            row = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648930006), _background.gameObject);
            MineriaExtensions.GetChild<UISprite>(row, new object[]{MessageFactory.LookupString(1648930041), MessageFactory.LookupString(1648891477)}).spriteName = MessageFactory.LookupString(1648939056);
        } else {
            row = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648930025), _background.gameObject);
            MineriaExtensions.GetChild<UISprite>(row, new object[]{MessageFactory.LookupString(1648930041), MessageFactory.LookupString(1648891477)}).spriteName = MessageFactory.LookupString(1648939056);
            Mineria.GUI.UIPrefabLoader iconLoader = MineriaExtensions.GetChild<Mineria.GUI.UIPrefabLoader>(row, MessageFactory.LookupString(1648929969));
            iconLoader.Width = 120;
            iconLoader.Height = 74;
            iconLoader.Prefab = MessageFactory.LookupString(1648929900);
            MineriaExtensions.GetChild<UISprite>(row, new object[]{MessageFactory.LookupString(1648929969), MessageFactory.LookupString(1648891746)}).spriteName = MessageFactory.LookupString(1648891669);
            MineriaExtensions.GetChild<UISprite>(row, new object[]{MessageFactory.LookupString(1648928290), MessageFactory.LookupString(1648891746)}).spriteName = MessageFactory.LookupString(1648891669);
            _loadLabel = MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648928290), MessageFactory.LookupString(1648890882)});
            _loadSlider = MineriaExtensions.GetChild<UISlider>(row, MessageFactory.LookupString(1648928290));
            _harvestLabel = MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648929969), MessageFactory.LookupString(1648890882)});
            _harvestTimeLabel = MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648929969), MessageFactory.LookupString(1648912465)});
            _harvestSlider = MineriaExtensions.GetChild<UISlider>(row, MessageFactory.LookupString(1648929969));
        }
        _inventoryLabel = MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648930041), MessageFactory.LookupString(1648890882)});
        UpdateResourceInfo();
        if (_cell.HasOwner) {
            Mineria.Utils.UpdateManager.RegisterCallback(this, Mineria.Utils.UpdateManager.UpdateGroup.Default);
        }
        return row.GetComponent<UIWidget>();
    }

    /// <summary>
    /// Fills crystal, mithril and gold amounts from the cell's loot; a cell without loot shows 0
    /// for each.
    /// </summary>
    private UIWidget CreateLootRow() {
        UnityEngine.GameObject row = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648929801), _background.gameObject);
        string amountFormat = MessageFactory.LookupString(1648939120);
        UILabel crystalLabel = MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648915769), MessageFactory.LookupString(1648890882)});
        crystalLabel.text = string.Format(amountFormat, _cell.Loot != null ? _cell.Loot.Crystal : 0L);
        UILabel mithrilLabel = MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648915665), MessageFactory.LookupString(1648890882)});
        mithrilLabel.text = string.Format(amountFormat, _cell.Loot != null ? _cell.Loot.Mithril : 0L);
        UILabel goldLabel = MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648915679), MessageFactory.LookupString(1648890882)});
        goldLabel.text = string.Format(amountFormat, _cell.Loot != null ? _cell.Loot.Gold : 0L);
        return row.GetComponent<UIWidget>();
    }

    /// <summary>
    /// Builds the territory row: kingdom, coordinates, zone, and the owner faction's symbol and
    /// name. During a guild war, the section layer is appended to the zone and the faction icon is
    /// hidden.
    /// </summary>
    private UIWidget CreateTerritoryRow() {
        // The state object keeps the faction for the click handler attached below.
        FactionRowState state = new FactionRowState();
        UnityEngine.GameObject row = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648929828), _background.gameObject);
        MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648896838), MessageFactory.LookupString(1648890905)}).text = _cell.Continent.KingdomNameWithID;
        MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648938410), MessageFactory.LookupString(1648890905)}).text = _cell.Coords;
        state.Faction = _cell.OwnerFaction;
        MineriaExtensions.GetChild<UISprite>(row, MessageFactory.LookupString(1648930759)).spriteName = PlayerState.GetZoneSprite(state.Faction);
        MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648930759), MessageFactory.LookupString(1648890905)}).text = string.Format(MessageFactory.LookupString(1648930800), _cell.Zone);
        if (_cell.Continent.IsUnderGuildWar && _cell.Section != null) {
            // The shown layer is Section.Layer minus one, so layer 1 displays as 0.
            MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648930759), MessageFactory.LookupString(1648890905)}).text += string.Format(MessageFactory.LookupString(1648930812), Localization.Format(MessageFactory.LookupString(1648930795), new object[]{_cell.Section.Layer - 1}));
        }
        MineriaExtensions.GetChild<UISprite>(row, MessageFactory.LookupString(1648923267)).spriteName = PlayerState.GetFactionSymbol(state.Faction);
        if (_cell.Continent.IsUnderGuildWar) {
            MineriaExtensions.GetChild(row, MessageFactory.LookupString(1648930698)).SetActive(false);
        } else {
            MineriaExtensions.GetChild(row, MessageFactory.LookupString(1648930698)).SetActive(true);
            MineriaExtensions.GetChild<Mineria.GUI.UIPrefabLoader>(row, MessageFactory.LookupString(1648930698)).Prefab = PlayerState.GetFactionIconPrefab(state.Faction);
            MineriaExtensions.GetEventListener(row, MessageFactory.LookupString(1648930698)).onClick = new UIEventListener.VoidDelegate(state.OnFactionClick);
        }
        // In the current player's own homeland, the faction name is combined with an extra
        // localized word.
        if (_cell.IsInsideHomeland && state.Faction == PlayerState.Current.Faction) {
            MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648923267), MessageFactory.LookupString(1648890905)}).text = string.Format(MessageFactory.LookupString(1648886822), PlayerState.GetFactionName(state.Faction), Localization.Get(MessageFactory.LookupString(1648930743)));
        } else {
            MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648923267), MessageFactory.LookupString(1648890905)}).text = PlayerState.GetFactionName(state.Faction);
        }
        // In element resource mode during a guild war, the faction slot shows the section's
        // element in place of the faction.
        if (_cell.Continent.IsUnderGuildWar && _cell.Continent.Season.IsElementResourceMode) {
            MineriaExtensions.GetChild<UILocalize>(row, new object[]{MessageFactory.LookupString(1648923267), MessageFactory.LookupString(1648935345)}).key = MessageFactory.LookupString(1648930733);
            MineriaExtensions.GetChild<UISprite>(row, MessageFactory.LookupString(1648923267)).spriteName = PlayerState.GetFactionSymbol(_cell.Section.ElementId);
            MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648923267), MessageFactory.LookupString(1648890905)}).text = PlayerState.GetFactionName(_cell.Section.ElementId);
        }
        // Throne cells with a season keep the symbol sprite and register for per-frame updates of
        // the teleport countdown.
        if (_cell.Type == 22 || _cell.IsThrone) {
            if (_cell.Continent.Season != null) {
                _throneSprite = MineriaExtensions.GetChild<UISprite>(row, MessageFactory.LookupString(1648923267));
                UpdateThroneInfo();
                Mineria.Utils.UpdateManager.RegisterCallback(this, Mineria.Utils.UpdateManager.UpdateGroup.Default);
            }
        }
        return row.GetComponent<UIWidget>();
    }

    /// <summary>
    /// Builds the gift cell's lord row from the lord data only, with no click handlers or request
    /// of its own.
    /// </summary>
    private UIWidget CreateGiftLordRow() {
        UnityEngine.GameObject row = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648930633), _background.gameObject);
        FillLordInfo(row, _cell.Lord);
        return row.GetComponent<UIWidget>();
    }

    /// <summary>
    /// Builds the plain lord row. The state object carries the row and this dialog to the click
    /// handler and to the reply of the lord request.
    /// </summary>
    private UIWidget CreateLordRow() {
        LordRowState state = new LordRowState();
        state.Owner = this;
        state.Row = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648930660), _background.gameObject);
        FillLordInfo(state.Row, _cell.Lord);
        if (!_cell.Continent.IsUnderGuildWar) {
            // The faction icon is clickable only outside a guild war, when FillLordInfo keeps it
            // active.
            MineriaExtensions.GetEventListener(state.Row, MessageFactory.LookupString(1648930698)).onClick = new UIEventListener.VoidDelegate(state.OnFactionClick);
        }
        // For type 1, the full lord data is requested when the lord is not cached and the
        // continent is not a tutorial. A child of the background is activated before the request
        // is sent, and the reply goes to state.OnLordLoaded.
        if (_cell.Type == 1 && _cell.Lord != null && !_cell.Lord.IsCached && !_cell.Continent.IsTutorial) {
            MineriaExtensions.GetChild((UnityEngine.MonoBehaviour)_background, new object[]{MessageFactory.LookupString(1648886668)}).SetActive(true);
            new LordRequestSender().Send(new GammaRecord(){ContinentId = _cell.Continent.Id, X = _cell.X, Y = _cell.Y, Lord = _cell.Lord.UserID}).SetCallback(new CommandBase<GammaRecord, DeltaRecord>.Callback(state.OnLordLoaded));
        }
        if (_cell.Type == 22 || _cell.IsThrone) {
            if (_cell.Continent.Season != null) {
                _throneSprite = MineriaExtensions.GetChild<UISprite>(state.Row, MessageFactory.LookupString(1648923267));
                UpdateThroneInfo();
                Mineria.Utils.UpdateManager.RegisterCallback(this, Mineria.Utils.UpdateManager.UpdateGroup.Default);
            }
        }
        return state.Row.GetComponent<UIWidget>();
    }

    /// <summary>
    /// Builds the temple lord row with the lord details plus the zone and guild war layer, using
    /// the same format as the territory row.
    /// </summary>
    private UIWidget CreateTempleLordRow() {
        UnityEngine.GameObject row = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648930562), _background.gameObject);
        FillLordInfo(row, _cell.Lord);
        int faction = _cell.OwnerFaction;
        MineriaExtensions.GetChild<UISprite>(row, MessageFactory.LookupString(1648930759)).spriteName = PlayerState.GetZoneSprite(faction);
        MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648930759), MessageFactory.LookupString(1648890905)}).text = string.Format(MessageFactory.LookupString(1648930800), _cell.Zone);
        if (_cell.Continent.IsUnderGuildWar && _cell.Section != null) {
            MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648930759), MessageFactory.LookupString(1648890905)}).text += string.Format(MessageFactory.LookupString(1648930812), Localization.Format(MessageFactory.LookupString(1648930795), new object[]{_cell.Section.Layer - 1}));
        }
        return row.GetComponent<UIWidget>();
    }

    /// <summary>
    /// Fills a lord row from the lord data. Prefabs differ in which children they contain, so most
    /// lookups are null-checked. Temple cells (type 8) get the temple owner title in the header.
    /// </summary>
    private void FillLordInfo(UnityEngine.GameObject row, ServiceHub.Model.LordInfo lord) {
        LordRowData data = new LordRowData();
        data.Lord = lord;
        UnityEngine.GameObject entry = MineriaExtensions.GetChild(row, new object[]{MessageFactory.LookupString(1648929365), MessageFactory.LookupString(1648894841)});
        if (entry != null) {
            LordEntryView entryView = new LordEntryView(entry);
            entryView.SetLord(data.Lord);
            // For a temple, the localizer is turned off first, so it cannot replace the custom
            // title.
            if (_cell.Type == 8) {
                MineriaExtensions.GetChild<UILocalize>(row, new object[]{MessageFactory.LookupString(1648929365), MessageFactory.LookupString(1648935345)}).enabled = false;
                MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648929365), MessageFactory.LookupString(1648935345)}).text = _cell.Info.TempleOwnerTitle + MessageFactory.LookupString(1648942773);
            }
        }
        Mineria.GUI.UIPrefabLoader factionIcon = MineriaExtensions.GetChild<Mineria.GUI.UIPrefabLoader>(row, MessageFactory.LookupString(1648930698));
        if (factionIcon != null) {
            if (_cell.Continent.IsUnderGuildWar) {
                factionIcon.gameObject.SetActive(false);
            } else {
                factionIcon.gameObject.SetActive(true);
                // A contested temple keeps the prefab that CreateTempleContestRow assigned to its
                // loader instead of the lord's icon.
                if (_cell.Type != 8 || !_cell.IsTempleContested) {
                    factionIcon.Prefab = data.Lord.MediumFactionIcon;
                }
            }
        }
        UILabel kingdomLabel = MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648896838), MessageFactory.LookupString(1648890905)});
        if (kingdomLabel != null) {
            kingdomLabel.text = data.Lord.Continent.KingdomNameWithID;
        }
        MineriaExtensions.GetChild<UISprite>(row, MessageFactory.LookupString(1648923267)).spriteName = data.Lord.FactionSymbol;
        MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648923267), MessageFactory.LookupString(1648890905)}).text = data.Lord.FactionName;
        // In element resource mode during a guild war, the section's element overrides the lord's
        // faction symbol and name.
        if (_cell.Continent.IsUnderGuildWar && _cell.Continent.Season.IsElementResourceMode) {
            MineriaExtensions.GetChild<UILocalize>(row, new object[]{MessageFactory.LookupString(1648923267), MessageFactory.LookupString(1648935345)}).key = MessageFactory.LookupString(1648930733);
            MineriaExtensions.GetChild<UISprite>(row, MessageFactory.LookupString(1648923267)).spriteName = PlayerState.GetFactionSymbol(_cell.Section.ElementId);
            MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648923267), MessageFactory.LookupString(1648890905)}).text = PlayerState.GetFactionName(_cell.Section.ElementId);
        }
        if (entry != null) {
            MineriaExtensions.GetEventListener(MineriaExtensions.GetChild(row, MessageFactory.LookupString(1648929365))).onClick = new UIEventListener.VoidDelegate(data.OnLordClick);
            UILabel coordsLabel = MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648929365), MessageFactory.LookupString(1648894841), MessageFactory.LookupString(1648912409)});
            // Wraps the coordinate text the entry view already set with the same prefix and suffix
            // used by the march row.
            coordsLabel.text = MessageFactory.LookupString(1648937290) + coordsLabel.text + MessageFactory.LookupString(1648937332);
        }
        if (data.Lord.GuildInfo != null) {
            UILabel guildLabel = MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648896598), MessageFactory.LookupString(1648890905)});
            guildLabel.text = data.Lord.GuildInfo.Name;
            guildLabel.color = UnityEngine.Color.white;
            EmblemPreview emblem = new EmblemPreview(MineriaExtensions.GetChild(row, MessageFactory.LookupString(1648896598)));
            emblem.Show(CoatOfArms.Unpack(data.Lord.GuildInfo.CoA));
        } else {
            UILabel noGuildLabel = MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648896598), MessageFactory.LookupString(1648890905)});
            noGuildLabel.text = Localization.Get(MessageFactory.LookupString(1648937342));
            noGuildLabel.color = new UnityEngine.Color(DialogHelper.GetLightGrayColor().r, DialogHelper.GetLightGrayColor().g, DialogHelper.GetLightGrayColor().b, 0.6f);
        }
        // Power and honor are filled only if the prefab has those sections; the label variable is
        // reused for both.
        UILabel statLabel = MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648900876), MessageFactory.LookupString(1648890905)});
        if (statLabel != null) {
            statLabel.text = TimeFormatter.Format(MessageFactory.LookupString(1648930595), new object[]{PlayerState.FormatPower(data.Lord.Power)});
        }
        statLabel = MineriaExtensions.GetChild<UILabel>(row, new object[]{MessageFactory.LookupString(1648915951), MessageFactory.LookupString(1648890905)});
        if (statLabel != null) {
            statLabel.text = data.Lord.Honor.ToString(MessageFactory.LookupString(1648886847));
        }
    }

    /// <summary>
    /// Creates the dialog under the shared root object from a prefab found by lookup, passing the
    /// cell and the light-dismiss layer to the dialog creation.
    /// </summary>
    public static MapCellDialog Show(ServiceHub.Model.MapCell cell, int lightDismissLayer) {
        return Mineria.GUI.UIDialog.CreateDialog<MapCellDialog>(DialogHelper.GetRootObject(), MessageFactory.LookupString(1648944649), cell, lightDismissLayer);
    }

    private void OnInfoButtonClick(UnityEngine.GameObject button) {
        string title = _cell.Name;
        string message;
        // Type 19 gets its own description text; the other resource types share one.
        if (_cell.Type == 19) {
            message = Localization.Get(MessageFactory.LookupString(1648930498));
        } else {
            message = Localization.Get(MessageFactory.LookupString(1648930529));
        }
        MessageDialog2.Show(title, message);
    }

    /// <summary>
    /// Army is checked again because it may have left the cell since the row was built; the map
    /// then jumps to the target's continent and coordinates.
    /// </summary>
    private void OnMarchTargetClick(UnityEngine.GameObject button) {
        if (_cell.Army != null) {
            ServiceHub.Scene.MainScene.JumpTo(_cell.Army.Target.Continent, new UnityEngine.Vector2((float)_cell.Army.Target.X, (float)_cell.Army.Target.Y));
        }
    }

    private sealed partial class FactionRowState {
        /// <summary>
        /// Faction shown in a territory row, kept for that row's faction click handler.
        /// </summary>
        internal int Faction;
    }

    private sealed partial class LordRowState {
        /// <summary>
        /// The lord row's game object, kept for the handlers that run after the row is built.
        /// </summary>
        internal UnityEngine.GameObject Row;
        /// <summary>
        /// The dialog that created the row, so the handlers can reach its state.
        /// </summary>
        internal MapCellDialog Owner;
    }

    private sealed partial class LordRowData {
        /// <summary>
        /// The lord whose details the row shows, also used by its lord click handler.
        /// </summary>
        internal ServiceHub.Model.LordInfo Lord;
    }
}
