public sealed partial class RadialMenuController : Mineria.Data.ObservableEntity {
    /// <summary>
    /// True while a drag that began inside one of the rings is in progress; OnDrag returns the
    /// value it had before each event.
    /// </summary>
    private bool isDragging;
    /// <summary>
    /// Factor applied to every pixel threshold, ring radii and hit radii alike, to follow the
    /// UIRoot height limits; stays 1 when the screen height lies within them.
    /// </summary>
    private float screenScale;
    private UnityEngine.GameObject arrow;
    private UnityEngine.GameObject menuRoot;
    private UnityEngine.GameObject zoomRoot;
    private UnityEngine.GameObject zoomHandle;
    private System.Collections.Generic.List<RadialItem> items;
    /// <summary>
    /// Time of the current press on the toggle, zeroed on release so a pending CheckLongPress does
    /// nothing.
    /// </summary>
    private float pressStartTime;
    /// <summary>
    /// Set when a long press fired, so the click that ends the same press does not also toggle the
    /// menu.
    /// </summary>
    private bool longPressFired;
    private RadialMenuController.DragMode dragMode;
    private Mineria.GUI.RotateToStop rotator;
    /// <summary>
    /// Last five menu angles and their times, filled during a rotate drag and read at release to
    /// estimate fling speed.
    /// </summary>
    private Mineria.Data.CircularBuffer<float> angleHistory;
    private Mineria.Data.CircularBuffer<float> timeHistory;
    private Mineria.Data.DisposableEvent itemSelectedEvent = new Mineria.Data.DisposableEvent();
    private Mineria.Data.DisposableEvent longPressEvent = new Mineria.Data.DisposableEvent();
    private bool isExpanded;
    private float zoom;
    /// <summary>
    /// Menu and touch angles captured at drag start; the menu follows the difference between the
    /// current and the starting touch angle.
    /// </summary>
    private float dragStartMenuAngle;
    private float dragStartTouchAngle;
    public RadialMenuController(UnityEngine.GameObject root, RadialMenuController.MenuItem[] menuItems) {
        dragMode = DragMode.None;
        isExpanded = false;
        isDragging = false;
        items = new System.Collections.Generic.List<RadialItem>();
        timeHistory = new Mineria.Data.CircularBuffer<float>(5);
        angleHistory = new Mineria.Data.CircularBuffer<float>(5);
        menuRoot = MineriaExtensions.FindChildByName(root, MessageFactory.LookupString(1648890463));
        zoomRoot = MineriaExtensions.FindChildByName(root, MessageFactory.LookupString(1648941815));
        zoomHandle = MineriaExtensions.FindChildByName(zoomRoot, MessageFactory.LookupString(1648941801));
        arrow = MineriaExtensions.FindChildByName(root, MessageFactory.LookupString(1648941721));
        // The arrow starts at -90 degrees, the collapsed pose that IsExpanded tweens from and back
        // to.
        arrow.transform.localRotation = UnityEngine.Quaternion.Euler(0f, 0f, -90f);
        rotator = menuRoot.GetComponent<Mineria.GUI.RotateToStop>();
        rotator.OnRotationChanged += new System.EventHandler(OnRotationChanged);
        rotator.OnRotateStopped += new System.EventHandler(OnRotateStopped);
        UIRoot uiRoot;
        UIEventListener listener = MineriaExtensions.GetEventListener(root, MessageFactory.LookupString(1648886657));
        listener.onClick = new UIEventListener.VoidDelegate(OnToggleClick);
        listener.onPress = new UIEventListener.BoolDelegate(OnTogglePress);
        Mineria.HumanInput.TouchGestureListener.RegisterDragHandler(100, new Mineria.HumanInput.TouchGestureListener.DragHandler(OnDrag));
        Mineria.HumanInput.TouchGestureListener.RegisterTapHandler(100, new Mineria.HumanInput.TouchGestureListener.TapHandler(OnTap));
        // Items are placed in array order, each 19 degrees further round the arc (see
        // AddMenuItem).
        foreach (RadialMenuController.MenuItem menuItem in menuItems) {
            AddMenuItem(menuItem);
        }
        screenScale = 1f;
        uiRoot = NGUITools.FindInParents<UIRoot>(root);
        if (uiRoot != null) {
            // Example: a 540 px screen with minimumHeight 640 gives 540 / 640 = 0.84375, shrinking
            // every ring and hit radius.
            if (UnityEngine.Screen.height < uiRoot.minimumHeight) {
                screenScale = (float)UnityEngine.Screen.height / (float)uiRoot.minimumHeight;
            } else if (UnityEngine.Screen.height > uiRoot.maximumHeight) {
                screenScale = (float)UnityEngine.Screen.height / (float)uiRoot.maximumHeight;
            }
        }
    }
    public void AddItemSelectedHandler(RadialMenuController.MenuItemHandler handler) {
        itemSelectedEvent.Register(handler);
    }
    public void RemoveItemSelectedHandler(RadialMenuController.MenuItemHandler handler) {
        itemSelectedEvent.Unregister(handler);
    }
    public void AddLongPressHandler(System.EventHandler handler) {
        longPressEvent.Register(handler);
    }
    public void RemoveLongPressHandler(System.EventHandler handler) {
        longPressEvent.Unregister(handler);
    }
    public bool IsExpanded {
        get {
            return isExpanded;
        }
        set {
            // Acts only on a real change, so setting the same value neither restarts the arrow
            // tween nor touches the items.
            if (isExpanded != value) {
                _SetProperty<bool>(MessageFactory.LookupString(1648941698), ref isExpanded, value);
                // Opening turns the arrow from -90 to 0 degrees over 0.1; closing turns it back,
                // and every item is shown or hidden with the menu.
                if (isExpanded) {
                    TweenRotation.Begin(arrow, 0.1f, UnityEngine.Quaternion.Euler(0f, 0f, 0f)).from = new UnityEngine.Vector3(0f, 0f, -90f);
                } else {
                    TweenRotation.Begin(arrow, 0.1f, UnityEngine.Quaternion.Euler(0f, 0f, -90f)).from = new UnityEngine.Vector3(0f, 0f, 0f);
                }
                foreach (RadialItem item in items) {
                    item.UIObject.SetActive(isExpanded);
                    MineriaExtensions.MakePixelPerfect(item.UIObject);
                }
            }
        }
    }
    /// <summary>
    /// Reads the root's z rotation as Unity reports it, from 0 to 360; setting it rotates the root
    /// and re-angles every item.
    /// </summary>
    public float MenuAngle {
        get {
            return menuRoot.transform.localRotation.eulerAngles.z;
        }
        set {
            menuRoot.transform.localRotation = UnityEngine.Quaternion.Euler(0f, 0f, value);
            UpdateItemAngles();
        }
    }
    public float Zoom {
        get {
            return zoom;
        }
        set {
            if (zoom != value) {
                _SetProperty<float>(MessageFactory.LookupString(1648916023), ref zoom, value);
                UpdateZoomIndicator();
            }
        }
    }
    /// <summary>
    /// Unlike the Zoom setter, writes the field directly without _SetProperty, then redraws the
    /// indicator.
    /// </summary>
    public void SetZoomLevel(float zoomLevel) {
        if (zoom != zoomLevel) {
            zoom = zoomLevel;
            UpdateZoomIndicator();
        }
    }
    /// <summary>
    /// Handlers are detached before items are disposed; new delegate instances still unregister
    /// because delegates compare by target and method.
    /// </summary>
    protected override void _DisposeInternal() {
        arrow = null;
        menuRoot = null;
        zoomRoot = null;
        zoomHandle = null;
        if (rotator != null) {
            rotator.OnRotationChanged -= new System.EventHandler(OnRotationChanged);
            rotator.OnRotateStopped -= new System.EventHandler(OnRotateStopped);
        }
        if (items != null) {
            foreach (RadialItem item in items) {
                item.Dispose();
            }
            items.Clear();
        }
        itemSelectedEvent.Dispose();
        Mineria.HumanInput.TouchGestureListener.UnregisterDragHandler(new Mineria.HumanInput.TouchGestureListener.DragHandler(OnDrag));
        Mineria.HumanInput.TouchGestureListener.UnregisterTapHandler(new Mineria.HumanInput.TouchGestureListener.TapHandler(OnTap));
        base._DisposeInternal();
    }
    private void OnRotateStopped(object sender, System.EventArgs args) {
        // Springs back after a stop: a negative angle returns to 0 over 0.2, and an angle past
        // maxAngle = 19 x count - 89.5 returns to maxAngle. Example: 12 items give 138.5 degrees;
        // with 4 items the limit is negative and only the lower bound applies.
        float angle = MineriaExtensions.RegulateAngle(MenuAngle);
        if (angle < 0f) {
            rotator.StartRotateWithTarget(UnityEngine.Vector3.zero, 0.2f);
        } else {
            float maxAngle;
            maxAngle = 19f * items.Count - 80f - 9.5f;
            if (maxAngle > 0f && angle > maxAngle) {
                rotator.StartRotateWithTarget(new UnityEngine.Vector3(0f, 0f, maxAngle), 0.2f);
            }
        }
        foreach (RadialItem item in items) {
            MineriaExtensions.MakePixelPerfect(item.UIObject);
        }
    }
    private void OnRotationChanged(object sender, System.EventArgs args) {
        UpdateItemAngles();
    }
    /// <summary>
    /// Hands the current menu angle to each item; the rotator's change event and the MenuAngle
    /// setter both come here.
    /// </summary>
    private void UpdateItemAngles() {
        foreach (RadialItem item in items) {
            item.SetAngle(MenuAngle);
            MineriaExtensions.MakePixelPerfect(item.UIObject);
        }
    }
    private void AddMenuItem(RadialMenuController.MenuItem menuItem) {
        RadialItem item;
        item = new RadialItem(menuRoot);
        item.SetItem(menuItem);
        float angle;
        // Item n sits at 80 - 19n degrees on a circle of radius 568, and 0.017453292 converts
        // degrees to radians. Example: item 0 at 80 degrees lands near (-559.4, 98.6).
        angle = 80f - 19f * items.Count;
        item.UIObject.transform.localPosition = new UnityEngine.Vector3(-568f * UnityEngine.Mathf.Sin(0.017453292f * angle), 568f * UnityEngine.Mathf.Cos(0.017453292f * angle), 0f);
        MineriaExtensions.MakePixelPerfect(item.UIObject);
        item.SetHighlighted(false);
        items.Add(item);
    }
    /// <summary>
    /// Maps a handle angle to zoom 0..1: angles clamp to 7..83, and 270 or more, which is how
    /// eulerAngles reports small negative turns, counts as 7, so zoom = (83 - angle) / 76. Example:
    /// 45 degrees gives 38 / 76 = 0.5.
    /// </summary>
    private float AngleToZoom(float angle) {
        if (angle >= 270f) {
            angle = 7f;
        } else {
            angle = UnityEngine.Mathf.Max(7f, UnityEngine.Mathf.Min(83f, angle));
        }
        return (83f - angle) / 76f;
    }
    /// <summary>
    /// Inverse of AngleToZoom: zoom 0.5 gives 7 + 76 x 0.5 = 45 degrees.
    /// </summary>
    private float ZoomToAngle(float zoomLevel) {
        return 7f + 76f * (1f - zoom);
    }
    private void UpdateZoomIndicator() {
        float angle;
        angle = ZoomToAngle(zoom);
        zoomRoot.transform.localRotation = UnityEngine.Quaternion.Euler(0f, 0f, angle);
        // The handle turns by the opposite angle so it cancels its parent's rotation.
        zoomHandle.transform.localRotation = UnityEngine.Quaternion.Euler(0f, 0f, -angle);
    }
    /// <summary>
    /// Touches are measured from the screen's bottom-right corner (Screen.width, 0): a start
    /// between 460 and 680 x screenScale pixels begins a rotate drag, between 320 and 460 a zoom
    /// drag, and anywhere else nothing. While collapsed nothing changes.
    /// </summary>
    private bool OnDrag(Mineria.HumanInput.TouchGesturePhase phase, UnityEngine.Vector3 origin, UnityEngine.Vector3 position) {
        float speed;
        double distance;
        UnityEngine.Vector3 center;
        bool wasDragging;
        wasDragging = isDragging;
        if (IsExpanded) {
            center = new UnityEngine.Vector3((float)UnityEngine.Screen.width, 0f, position.z);
            float touchAngle;
            switch (phase) {
            case Mineria.HumanInput.TouchGesturePhase.Start:
                // A new touch stops any fling and starts fresh histories.
                rotator.StopRotate();
                timeHistory.Clear();
                angleHistory.Clear();
                distance = UnityEngine.Vector3.Distance(position, center);
                if (460f * screenScale < distance && distance < 680f * screenScale) {
                    isDragging = true;
                    dragStartMenuAngle = MenuAngle;
                    dragStartTouchAngle = UnityEngine.Quaternion.FromToRotation(UnityEngine.Vector3.up, position - center).eulerAngles.z;
                    timeHistory.Push(UnityEngine.Time.time);
                    angleHistory.Push(MenuAngle);
                    foreach (RadialItem item in items) {
                        // Only the first item within 40 x screenScale pixels of the touch is
                        // highlighted.
                        if (UnityEngine.Vector3.Distance(position, UICamera.mainCamera.WorldToScreenPoint(item.UIObject.transform.position)) < 40f * screenScale) {
                            item.SetHighlighted(true);
                            break;
                        }
                    }
                    dragMode = DragMode.Rotate;
                } else if (320f * screenScale < distance && distance < 460f * screenScale) {
                    isDragging = true;
                    dragMode = DragMode.Zoom;
                }
                break;
            case Mineria.HumanInput.TouchGesturePhase.Progress:
                rotator.StopRotate();
                if (isDragging) {
                    if (dragMode == DragMode.Zoom) {
                        // Zoom drag: the angle between the handle's local position and the touch
                        // vector feeds AngleToZoom.
                        Zoom = AngleToZoom(UnityEngine.Quaternion.FromToRotation(zoomHandle.transform.localPosition, position - center).eulerAngles.z);
                    } else if (dragMode == DragMode.Rotate) {
                        touchAngle = UnityEngine.Quaternion.FromToRotation(UnityEngine.Vector3.up, position - center).eulerAngles.z;
                        // Relative to the drag start, so grabbing the ring anywhere does not make
                        // the menu jump.
                        MenuAngle = dragStartMenuAngle + touchAngle - dragStartTouchAngle;
                        timeHistory.Push(UnityEngine.Time.time);
                        angleHistory.Push(MenuAngle);
                    }
                }
                break;
            case Mineria.HumanInput.TouchGesturePhase.Stop:
                if (isDragging && dragMode == DragMode.Rotate) {
                    timeHistory.Push(UnityEngine.Time.time);
                    angleHistory.Push(MenuAngle);
                    foreach (RadialItem item in items) {
                        item.SetHighlighted(false);
                    }
                    // Angle change across the buffered samples; 5 degrees or less counts as no
                    // fling and settles straight away.
                    speed = MineriaExtensions.RegulateAngle(angleHistory.Last - angleHistory.First);
                    if (UnityEngine.Mathf.Abs(speed) > 5f) {
                        // Divided by the sampled time span to get degrees per second; 1 or less
                        // settles, and above 100 is capped. Example: 30 degrees in 0.2 s is 150,
                        // capped to 100.
                        speed /= timeHistory.Last - timeHistory.First;
                        if (UnityEngine.Mathf.Abs(speed) > 1f) {
                            if (UnityEngine.Mathf.Abs(speed) > 100f) {
                                speed = 100f * UnityEngine.Mathf.Sign(speed);
                            }
                            rotator.StartRotateWithSpeed(new UnityEngine.Vector3(0f, 0f, speed), 0.5f);
                        } else {
                            // Called directly so the spring-back bounds apply when no fling
                            // starts.
                            OnRotateStopped(this, null);
                        }
                    } else {
                        OnRotateStopped(this, null);
                    }
                }
                // Every release clears the drag state, including zoom drags and touches that began
                // outside the rings.
                isDragging = false;
                dragMode = DragMode.None;
                break;
            }
        }
        return wasDragging;
    }
    /// <summary>
    /// Only while expanded: the first item within 80 x screenScale pixels of the tap plays a sound
    /// and is reported through itemSelectedEvent; returns true only when an item was hit.
    /// </summary>
    private bool OnTap(UnityEngine.Vector3 position) {
        bool handled;
        handled = false;
        if (!IsExpanded) {
            return handled;
        }
        foreach (RadialItem item in items) {
            if (UnityEngine.Vector3.Distance(position, UICamera.mainCamera.WorldToScreenPoint(item.UIObject.transform.position)) < 80f * screenScale) {
                Mineria.Audio.AudioManager.PlaySound(MessageFactory.LookupString(1648941749));
                itemSelectedEvent.Invoke(item.GetItem());
                handled = true;
                break;
            }
        }
        return handled;
    }
    private void OnToggleClick(UnityEngine.GameObject sender) {
        if (!longPressFired) {
            IsExpanded = !IsExpanded;
            Mineria.Audio.AudioManager.PlaySound(MessageFactory.LookupString(1648938401));
        }
    }
    /// <summary>
    /// Press and release both overwrite pressStartTime; release then zeroes it, while a press
    /// schedules CheckLongPress for 0.5 later.
    /// </summary>
    private void OnTogglePress(UnityEngine.GameObject sender, bool pressed) {
        pressStartTime = UnityEngine.Time.time;
        if (pressed) {
            longPressFired = false;
            Mineria.Utils.UpdateManager.BeginInvoke(new System.Action(CheckLongPress), 0.5f);
        } else {
            pressStartTime = 0f;
        }
    }
    private void CheckLongPress() {
        // Adding 0.1 makes the test elapsed > 0.4, so a call landing up to 0.1 early still counts
        // as a long press.
        if (pressStartTime > 0f && UnityEngine.Time.time - pressStartTime + 0.1f > 0.5f) {
            longPressEvent.Invoke(this, null);
            longPressFired = true;
        }
    }
    /// <summary>
    /// Values passed to item-selected handlers; the order of the constructor's array, not these
    /// numbers, sets where items sit.
    /// </summary>
    public enum MenuItem : int {
        REPORT = 0,
        KINGDOM = 1,
        ALLIANCE = 2,
        SETTING = 3,
        HELP = 4,
        RANK = 5,
        FRIENDS = 6,
        ACHIEVEMENT = 7,
        BAG = 8,
        MARK = 9,
        CHAT = 10,
        MAIL = 11,
    }
    public delegate void MenuItemHandler(RadialMenuController.MenuItem item);
}
