/// <summary>
/// Drives a minimap overlay. The constructor finds its labels, sprites and buttons under a root
/// object, wires their clicks, subscribes to the player's mark list and registers for UI updates.
/// SetSelectedCell moves the view: it rewrites the coordinate and relation labels, refreshes
/// direction-arrow icons and points a home arrow toward the main city when the city is off the
/// frame. Each update then moves or drops existing icons and adds missing ones for armies, the main
/// city and an occupied continent. Icons are kept in a dictionary keyed by the object they track,
/// so no key has two icons. Disposal undoes every registration and disposes all icons.
/// </summary>
public sealed class MiniMapPanel : Mineria.Data.DisposableObject, IUpdatable
{
    /// <summary>
    /// Minimap coordinates of the cell the panel is centred on. Icon distances are measured from
    /// here after scaling by 4, the same factor SetFrameSize uses.
    /// </summary>
    private UnityEngine.Vector2 m_selectedCell;
    private UnityEngine.GameObject m_root;
    private UnityEngine.GameObject m_teleportButton;
    private UnityEngine.GameObject m_mailButton;
    private UnityEngine.GameObject m_homeButton;
    private UnityEngine.GameObject m_homeArrow;
    private UnityEngine.GameObject m_iconRoot;
    private UISprite m_frameSprite;
    private UISprite m_warningSprite;
    private UILabel m_coordinateLabel;
    private UILabel m_relationLabel;
    /// <summary>
    /// UTC time of the last SetSelectedCell call; OnUpdate starts fading the coordinate label once
    /// this is more than one second old.
    /// </summary>
    private System.DateTime m_lastChangeTime;
    private PlayerState m_player;
    /// <summary>
    /// Keys are the tracked objects themselves (armies, the main city, continents and map cells).
    /// UpdateIcons checks the key's type to decide how to move its icon.
    /// </summary>
    private System.Collections.Generic.Dictionary<object, DirectionArrowControl> m_icons;
    /// <summary>
    /// Reused buffer for keys to drop. A Dictionary cannot be changed while its pairs are being
    /// enumerated, so removals wait until after the loop.
    /// </summary>
    private System.Collections.Generic.List<object> m_removedKeys;
    /// <summary>
    /// Child lookups come first because the listener wiring and UpdateUnreadMarks below use those
    /// objects. The last steps register this instance with the update manager and the safe-area
    /// manager under this type's full name. _DisposeInternal undoes both registrations, so the
    /// panel must be disposed for OnUpdate to stop.
    /// </summary>
    public MiniMapPanel(UnityEngine.GameObject root, PlayerState player)
    {
        m_onToggled = new Mineria.Data.DisposableEvent();
        m_root = root;
        m_coordinateLabel = MineriaExtensions.GetChild<UILabel>(root, MessageFactory.LookupString(1648938410));
        m_relationLabel = MineriaExtensions.GetChild<UILabel>(root, MessageFactory.LookupString(1648899812));
        m_warningSprite = MineriaExtensions.GetChild<UISprite>(root, MessageFactory.LookupString(1648938329));
        m_mailButton = MineriaExtensions.GetChild(root, MessageFactory.LookupString(1648936227));
        m_teleportButton = MineriaExtensions.GetChild(root, MessageFactory.LookupString(1648894199));
        m_homeButton = MineriaExtensions.GetChild(root, MessageFactory.LookupString(1648938306));
        // The home arrow and the frame sprite are both reached through the same first child, which
        // also serves as the icon root and the location tap target.
        m_homeArrow = MineriaExtensions.GetChild(root, new object[] { MessageFactory.LookupString(1648936409), MessageFactory.LookupString(1648938319) });
        m_frameSprite = MineriaExtensions.GetChild<UISprite>(root, new object[] { MessageFactory.LookupString(1648936409), MessageFactory.LookupString(1648938365) });
        m_iconRoot = MineriaExtensions.GetChild(root, MessageFactory.LookupString(1648936409));
        m_lastChangeTime = System.DateTime.UtcNow;
        m_player = player;
        m_icons = new System.Collections.Generic.Dictionary<object, DirectionArrowControl>();
        m_removedKeys = new System.Collections.Generic.List<object>();
        // Tapping the icon area opens the region map for the continent under the selected cell.
        MineriaExtensions.GetEventListener(root, MessageFactory.LookupString(1648936409)).onClick = new UIEventListener.VoidDelegate(OnTouchLocation);
        MineriaExtensions.GetEventListener(m_warningSprite).onClick = new UIEventListener.VoidDelegate(OnTouchWarning);
        MineriaExtensions.GetEventListener(m_mailButton).onClick = new UIEventListener.VoidDelegate(OnTouchMail);
        MineriaExtensions.GetEventListener(m_teleportButton).onClick = new UIEventListener.VoidDelegate(OnTouchTeleport);
        MineriaExtensions.GetEventListener(m_homeButton).onClick = new UIEventListener.VoidDelegate(OnTouchHome);
        // Subscribes to the player passed in, while UpdateUnreadMarks reads the marks of
        // PlayerState.Current.
        m_player.Marks.Marks.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler( OnMarksChanged );
        Mineria.Utils.UpdateManager.RegisterCallback( this , Mineria.Utils.UpdateManager.UpdateGroup.UI );
        // Sets the mail badge once at start-up, since the handler above only fires on later
        // changes.
        UpdateUnreadMarks();
        Mineria.GUI.SafeAreaManager.RegisterChildren(m_root, GetType().FullName, Mineria.GUI.SafeAreaManager.SafeAreaEdge.Right);
    }
    /// <summary>
    /// Raised each time the warning sprite switches name, through SetToggled with a new value or
    /// through a tap on the sprite.
    /// </summary>
    private Mineria.Data.DisposableEvent m_onToggled;
    /// <summary>
    /// Called once per UI update. It refreshes existing icons, then adds missing markers with
    /// skipAreaIcon true, so the area icon is only added when the location changes. The fade starts
    /// only while alpha is exactly 1, which SetSelectedCell restores. The 0.3 second tween
    /// therefore begins once per change after the label has been still for over a second.
    /// </summary>
    public void OnUpdate()
    {
        UpdateIcons();
        UpdateMarkers( true );
        if (m_coordinateLabel.alpha == 1f)
        {
            if ((System.DateTime.UtcNow - m_lastChangeTime).TotalSeconds > 1d)
            {
                TweenAlpha.Begin(m_coordinateLabel.gameObject, 0.3f, 0f);
            }
        }
    }
    public UnityEngine.Vector2 GetSelectedCell()
    {
        return m_selectedCell;
    }
    /// <summary>
    /// The location is rebuilt only when the cell actually differs. The timer and full alpha are
    /// reset on every call, so repeated calls with the same cell keep the label visible without
    /// redoing icons.
    /// </summary>
    public void SetSelectedCell(UnityEngine.Vector2 cell)
    {
        if (m_selectedCell != cell)
        {
            m_selectedCell = cell;
            UpdateLocation();
        }
        m_lastChangeTime = System.DateTime.UtcNow;
        m_coordinateLabel.alpha = 1f;
    }
    public UnityEngine.Vector2 GetFrameSize()
    {
        return new UnityEngine.Vector2((float)m_frameSprite.width, (float)m_frameSprite.height);
    }
    /// <summary>
    /// Scales by 4 and rounds up. A size of (10.2, 5) gives a width of 41 and a height of 20.
    /// GetFrameSize returns the widget size without dividing back, so it reports about four times
    /// what was set here.
    /// </summary>
    public void SetFrameSize(UnityEngine.Vector2 size)
    {
        m_frameSprite.width = UnityEngine.Mathf.CeilToInt(size.x * 4f);
        m_frameSprite.height = UnityEngine.Mathf.CeilToInt(size.y * 4f);
    }
    public void AddToggled(System.EventHandler handler)
    {
        m_onToggled.Register(handler);
    }
    public void RemoveToggled(System.EventHandler handler)
    {
        m_onToggled.Unregister(handler);
    }
    /// <summary>
    /// The toggle state exists only as the warning sprite's name; there is no separate flag.
    /// </summary>
    public bool IsToggled()
    {
        return m_warningSprite.spriteName == MessageFactory.LookupString(1648938345);
    }
    /// <summary>
    /// Does nothing when the state already matches, so m_onToggled fires only on a real change.
    /// </summary>
    public void SetToggled(bool toggled)
    {
        if (IsToggled() != toggled)
        {
            UISprite sprite = m_warningSprite;
            string spriteName;
            if (toggled)
            {
                spriteName = MessageFactory.LookupString(1648938345);
            }
            else
            {
                spriteName = MessageFactory.LookupString(1648938241);
            }
            sprite.spriteName = spriteName;
            m_onToggled.Invoke(this, null);
        }
    }
    public UnityEngine.GameObject GetRoot()
    {
        return m_root;
    }
    /// <summary>
    /// Unregisters from both managers and disposes the toggle event and every icon. The unsubscribe
    /// uses a new delegate for the same instance method, which removes the one added in the
    /// constructor. m_player is cleared last because that unsubscribe reads it.
    /// </summary>
    protected override void _DisposeInternal()
    {
        Mineria.GUI.SafeAreaManager.UnregisterObjects(GetType().FullName);
        Mineria.Utils.UpdateManager.UnregisterCallback(this, Mineria.Utils.UpdateManager.UpdateGroup.UI);
        m_onToggled.Dispose();
        if (m_icons != null)
        {
            foreach (DirectionArrowControl icon in m_icons.Values)
            {
                icon.Dispose();
            }
            m_icons.Clear();
        }
        m_player.Marks.Marks.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler( OnMarksChanged );
        m_player = null;
    }
    private void OnMarksChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
    {
        UpdateUnreadMarks();
    }
    /// <summary>
    /// Scans the current player's marks and stops at the first unread one. It shows the mail badge
    /// child only if such a mark exists. It also asks the map view to rebuild on every call,
    /// including the call from the constructor.
    /// </summary>
    private void UpdateUnreadMarks()
    {
        bool unread = false;
        for (int i = 0; i < PlayerState.Current.Marks.Marks.Count; i++)
        {
            if (!PlayerState.Current.Marks.Marks[i].IsRead)
            {
                unread = true;
                break;
            }
        }
        MineriaExtensions.GetChild(m_mailButton, MessageFactory.LookupString(1648891768)).SetActive(unread);
        MapViewManager.Instance.RebuildView();
    }
    /// <summary>
    /// Army icons stay only while the army is still in the report's army statuses, and follow its
    /// display location. Continent icons follow the occupation point and are dropped when there is
    /// no occupation info. SlotInfo icons are moved to the slot's minimap position; other keys keep
    /// their position. A visible icon can still be dropped if UpdatePointer returns false. Dropped
    /// icons are disposed in the loop and removed from the dictionary after it, and UpdateMarkers
    /// may recreate them later.
    /// </summary>
    private void UpdateIcons()
    {
        bool visible;
        Continent continent;
        SlotInfo slot;
        int i;
        ServiceHub.Model.Army army;
        foreach (System.Collections.Generic.KeyValuePair<object, DirectionArrowControl> pair in m_icons)
        {
            visible = true;
            army = pair.Key as ServiceHub.Model.Army;
            if (army != null)
            {
                visible = PlayerState.Current.Report.ArmyStatuses.Contains(army);
                if (visible)
                {
                    pair.Value.SetTargetPosition(army.CurrentDisplayLocation);
                }
            }
            continent = pair.Key as Continent;
            if (continent != null)
            {
                if (continent.Occupation != null && continent.Occupation.OccupationInfo != null)
                {
                    pair.Value.SetTargetPosition(continent.ToMinimapPosition(new UnityEngine.Vector2((float)continent.Occupation.OccupationInfo.X, (float)continent.Occupation.OccupationInfo.Y)));
                }
                else
                {
                    visible = false;
                }
            }
            slot = pair.Key as SlotInfo;
            if (slot != null)
            {
                pair.Value.SetTargetPosition(slot.Continent.ToMinimapPosition(new UnityEngine.Vector2((float)slot.X, (float)slot.Y)));
            }
            if (visible)
            {
                visible = pair.Value.UpdatePointer(m_selectedCell);
            }
            if (!visible)
            {
                m_removedKeys.Add(pair.Key);
                pair.Value.Dispose();
            }
        }
        for (i = 0; i < m_removedKeys.Count; i++)
        {
            m_icons.Remove(m_removedKeys[i]);
        }
        m_removedKeys.Clear();
    }
    /// <summary>
    /// Creates the icon only if it lies under 200 units from the selected cell on both axes after
    /// scaling by 4, that is under 50 cells. With the selected cell at (100, 100), a position of
    /// (130, 100) gives a deltaX of 120 and is created. A position of (150, 100) gives exactly 200
    /// and is skipped. Dictionary.Add throws on a duplicate key, so every caller checks ContainsKey
    /// first.
    /// </summary>
    private void CreateIcon(string spriteName, object key, UnityEngine.Vector2 position)
    {
        float deltaX = (position.x - m_selectedCell.x) * 4f;
        float deltaY = (position.y - m_selectedCell.y) * 4f;
        if (System.Math.Abs(deltaX) < 200f && System.Math.Abs(deltaY) < 200f)
        {
            DirectionArrowControl icon = new DirectionArrowControl(spriteName, m_iconRoot, position);
            icon.UpdatePointer(m_selectedCell);
            m_icons.Add(key, icon);
        }
    }
    /// <summary>
    /// Checks x and y against the map's cell arrays before indexing. The icon is keyed by the cell
    /// object, so one area gets at most one icon.
    /// </summary>
    private void CreateIcon(Continent continent, long x, long y, UnityEngine.Vector2 position, string spriteName)
    {
        if (x < continent.Map.Cells.Length && y < continent.Map.Cells[x].Length && !m_icons.ContainsKey(continent.Map.Cells[x][y]))
        {
            CreateIcon(spriteName, continent.Map.Cells[x][y], position);
        }
    }
    /// <summary>
    /// Adds icons only for things not yet tracked: every army in the report, the main city and the
    /// occupied continent under the selected cell. When skipAreaIcon is false, it also adds an icon
    /// for the area under the selected cell. The area icon's sprite depends on the map object's
    /// tier: 1 and 2 share one sprite, 3 has its own, and any other tier gets a third.
    /// </summary>
    private void UpdateMarkers(bool skipAreaIcon)
    {
        Continent continent;
        Mineria.Data.Rectangle area;
        foreach (ServiceHub.Model.Army army in PlayerState.Current.Report.ArmyStatuses)
        {
            if (!m_icons.ContainsKey(army))
            {
                CreateIcon(MessageFactory.LookupString(1648938295), army, army.CurrentDisplayLocation);
            }
        }
        if (!m_icons.ContainsKey(PlayerState.Current.MainCity))
        {
            CreateIcon(MessageFactory.LookupString(1648938194), PlayerState.Current.MainCity, PlayerState.Current.MainCity.Continent.ToMinimapPosition(new UnityEngine.Vector2((float)PlayerState.Current.MainCity.X, (float)PlayerState.Current.MainCity.Y)));
        }
        continent = BundleOffer.Current.GetContinentAt((int)m_selectedCell.x, (int)m_selectedCell.y);
        if (continent != null && continent.Occupation != null && continent.Occupation.OccupationInfo != null && !m_icons.ContainsKey(continent))
        {
            CreateIcon(MessageFactory.LookupString(1648938225), continent, continent.ToMinimapPosition(new UnityEngine.Vector2((float)continent.Occupation.OccupationInfo.X, (float)continent.Occupation.OccupationInfo.Y)));
        }
        if (!skipAreaIcon && continent != null && continent.Map != null)
        {
            MapObjectData mapObject;
            // Converts the selected cell to continent-local coordinates, then truncates by section
            // size to get section indices. A local (250, 130) with sections of 100 by 50 gives
            // section (2, 2).
            UnityEngine.Vector2 section = continent.ToLocalPosition(m_selectedCell);
            section.x = (int)(section.x / continent.SectionWidth);
            section.y = (int)(section.y / continent.SectionHeight);
            area = continent.GetAreaRect((int)section.x, (int)section.y);
            mapObject = continent.GetMapObjectData((int)section.x, (int)section.y);
            if (mapObject != null && area != null)
            {
                switch (mapObject.tier)
                {
                    case 1:
                    case 2:
                        // The area centre is in section units, so it is multiplied back by the
                        // section size before conversion to minimap coordinates.
                        CreateIcon(continent, area.X, area.Y, continent.ToMinimapPosition(new UnityEngine.Vector2(area.CenterF.X * continent.SectionWidth, area.CenterF.Y * continent.SectionHeight)), MessageFactory.LookupString(1648938222));
                        break;
                    case 3:
                        CreateIcon(continent, area.X, area.Y, continent.ToMinimapPosition(new UnityEngine.Vector2(area.CenterF.X * continent.SectionWidth, area.CenterF.Y * continent.SectionHeight)), MessageFactory.LookupString(1648938163));
                        break;
                    default:
                        CreateIcon(continent, area.X, area.Y, continent.ToMinimapPosition(new UnityEngine.Vector2(area.CenterF.X * continent.SectionWidth, area.CenterF.Y * continent.SectionHeight)), MessageFactory.LookupString(1648938066));
                        break;
                }
            }
        }
    }
    /// <summary>
    /// Writes the continent name and local coordinates, or a fallback text when no continent covers
    /// the cell. The relation stays -1 unless the continent has a map. Icons and markers are
    /// refreshed with the area icon included. The home arrow is hidden inside the same 200-unit
    /// window CreateIcon uses. Otherwise it is rotated from +x toward the city: a delta of (0, 300)
    /// turns it 90 degrees.
    /// </summary>
    private void UpdateLocation()
    {
        Continent continent;
        int relation = -1;
        continent = BundleOffer.Current.GetContinentAt((int)m_selectedCell.x, (int)m_selectedCell.y);
        float deltaX, deltaY;
        if (continent != null)
        {
            UnityEngine.Vector2 local = continent.ToLocalPosition(m_selectedCell);
            m_coordinateLabel.text = string.Format(Localization.Get(MessageFactory.LookupString(1648891699)), continent.Name, (int)local.x, (int)local.y);
            if (continent.Map != null)
            {
                relation = continent.Map.GetCell((int)local.x, (int)local.y).FriendFoeType;
            }
        }
        else
        {
            m_coordinateLabel.text = Localization.Get(MessageFactory.LookupString(1648888897));
        }
        m_relationLabel.text = PlayerState.GetRelationText(relation);
        UpdateIcons();
        UpdateMarkers( false );
        UnityEngine.Vector2 home = PlayerState.Current.MainCity.Continent.ToMinimapPosition(new UnityEngine.Vector2((float)PlayerState.Current.MainCity.X, (float)PlayerState.Current.MainCity.Y));
        deltaX = (home.x - m_selectedCell.x) * 4f;
        deltaY = (home.y - m_selectedCell.y) * 4f;
        if (System.Math.Abs(deltaX) < 200f && System.Math.Abs(deltaY) < 200f)
        {
            m_homeArrow.SetActive(false);
        }
        else
        {
            m_homeArrow.SetActive(true);
            m_homeArrow.transform.localRotation = UnityEngine.Quaternion.FromToRotation(UnityEngine.Vector3.right, new UnityEngine.Vector3(deltaX, deltaY, 0f));
        }
    }
    private void OnTouchLocation(UnityEngine.GameObject button)
    {
        Continent continent = BundleOffer.Current.GetContinentAt((int)m_selectedCell.x, (int)m_selectedCell.y);
        if (continent != null)
        {
            RegionMapDialog.OpenRegionMap(continent, null);
        }
    }
    /// <summary>
    /// Switches the sprite to the other name and always raises the event. A sprite with any name
    /// other than the untoggled one used by SetToggled(false) becomes untoggled.
    /// </summary>
    private void OnTouchWarning(UnityEngine.GameObject button)
    {
        if (m_warningSprite.spriteName == MessageFactory.LookupString(1648938241))
        {
            m_warningSprite.spriteName = MessageFactory.LookupString(1648938345);
        }
        else
        {
            m_warningSprite.spriteName = MessageFactory.LookupString(1648938241);
        }
        m_onToggled.Invoke(this, null);
    }
    private static void OnTouchMail(UnityEngine.GameObject button)
    {
        MarkListDialog.Open(PlayerState.Current);
    }
    /// <summary>
    /// Opens the teleport dialog for the continent under the selected cell, or for the player's own
    /// continent when the cell is on none.
    /// </summary>
    private void OnTouchTeleport(UnityEngine.GameObject button)
    {
        Continent selected = BundleOffer.Current.GetContinentAt((int)m_selectedCell.x, (int)m_selectedCell.y);
        Continent target;
        if (selected != null)
        {
            target = selected;
        }
        else
        {
            target = PlayerState.Current.Continent;
        }
        TeleportDialog.CreateTeleportDialog(target);
    }
    /// <summary>
    /// Focuses the main scene on the main city's region at the city's coordinates, whatever the
    /// selected cell is.
    /// </summary>
    private static void OnTouchHome(UnityEngine.GameObject button)
    {
        ServiceHub.Scene.MainScene.FocusToRegion(PlayerState.Current.MainCity.Continent, new UnityEngine.Vector2((float)PlayerState.Current.MainCity.X, (float)PlayerState.Current.MainCity.Y));
    }
}
