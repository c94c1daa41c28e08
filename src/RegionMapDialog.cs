/*
 * Shows a zoomable map of one continent in a blurred, input-blocking dialog, with option panels
 * that switch between guild-war and normal layouts and a countdown timer. _InitializeDialog builds
 * the ContinentMapControl, wires buttons and gesture handlers, and derives fitScale, overviewScale
 * and the min and max scales from the screen and map sizes; _DestroyDialog removes those
 * registrations again. Drag moves the map control directly, while pinch, scroll and tweens go
 * through SetZoom, which picks a zoom level and a ZoomState whose changes fade the panels and a
 * lazily built ZoomedRegionView. SyncZoomedView keeps that view's position and scale equal to the
 * map control's after every move. Regions picked in the zoomed view reposition the map, mark the
 * region and refresh the war and overlay panels.
 */
using System;
using System.Collections;
using Mineria.GUI;
using ServiceHub.Scene;
using UnityEngine;

public sealed partial class RegionMapDialog : UIDialog, IUpdatable
{
    RegionMapDialog.ZoomState GetZoomState()
    {
        return this.zoomState;
    }

    /// <summary>
    /// Acts only when the state changes, so repeated SetZoom calls within one band start no new
    /// fades. All three branches fade the same six dialog children, back to full alpha only in
    /// Normal; ZoomedIn and Normal fade the zoomed view out and adopt the region under the dialog
    /// centre, while Overview fades it in.
    /// </summary>
    void SetZoomState(RegionMapDialog.ZoomState state)
    {
        if (this.zoomState != state)
        {
            this.zoomState = state;
            switch (this.zoomState)
            {
                case RegionMapDialog.ZoomState.ZoomedIn:
                    if (this.zoomedView != null)
                    {
                        // Fades the region overview out over 0.5 s once the map is zoomed past fit
                        // scale.
                        TweenAlpha.Begin(this.zoomedView.UIObject, 0.5f, 0f);
                        // Converts the dialog origin into the zoomed view's child space so FindContinentAt can
                        // return the region under the screen centre.
                        Vector3 vector = base.DialogObject.transform.TransformPoint(Vector3.zero);
                        vector = this.zoomedView.UIObject.GetChild(MessageFactory.LookupString(1648936409)).transform.InverseTransformPoint(vector);
                        this.SetCurrentRegion(this.zoomedView.FindContinentAt(vector));
                    }
                    TweenAlpha.Begin(this.DialogObject.GetChild(MessageFactory.LookupString(1648926455)), 0.5f, 0f);
                    TweenAlpha.Begin(this.DialogObject.GetChild(MessageFactory.LookupString(1648923267)), 0.5f, 0f);
                    TweenAlpha.Begin(this.DialogObject.GetChild(MessageFactory.LookupString(1648926436)), 0.5f, 0f);
                    TweenAlpha.Begin(this.DialogObject.GetChild(MessageFactory.LookupString(1648900772)), 0.5f, 0f);
                    TweenAlpha.Begin(this.DialogObject.GetChild(MessageFactory.LookupString(1648926358)), 0.5f, 0f);
                    TweenAlpha.Begin(this.DialogObject.GetChild(MessageFactory.LookupString(1648926340)), 0.5f, 0f);
                    break;
                case RegionMapDialog.ZoomState.Normal:
                    if (this.zoomedView != null)
                    {
                        TweenAlpha.Begin(this.zoomedView.UIObject, 0.5f, 0f);
                        // Leaving Overview for Normal also adopts whichever region was panned into
                        // the centre while in the overview.
                        Vector3 vector2 = base.DialogObject.transform.TransformPoint(Vector3.zero);
                        vector2 = this.zoomedView.UIObject.GetChild(MessageFactory.LookupString(1648936409)).transform.InverseTransformPoint(vector2);
                        this.SetCurrentRegion(this.zoomedView.FindContinentAt(vector2));
                    }
                    TweenAlpha.Begin(this.DialogObject.GetChild(MessageFactory.LookupString(1648926455)), 0.5f, 1f);
                    TweenAlpha.Begin(this.DialogObject.GetChild(MessageFactory.LookupString(1648923267)), 0.5f, 1f);
                    TweenAlpha.Begin(this.DialogObject.GetChild(MessageFactory.LookupString(1648926436)), 0.5f, 1f);
                    TweenAlpha.Begin(this.DialogObject.GetChild(MessageFactory.LookupString(1648900772)), 0.5f, 1f);
                    TweenAlpha.Begin(this.DialogObject.GetChild(MessageFactory.LookupString(1648926358)), 0.5f, 1f);
                    TweenAlpha.Begin(this.DialogObject.GetChild(MessageFactory.LookupString(1648926340)), 0.5f, 1f);
                    break;
                case RegionMapDialog.ZoomState.Overview:
                    // Built on the first Overview and reused afterwards; its (1, 0.75, 1) scale
                    // matches the one _InitializeDialog gives the map control, so the two line up
                    // when SyncZoomedView copies position and scale across.
                    if (this.zoomedView == null)
                    {
                        this.zoomedView = new ZoomedRegionView(base.DialogObject, this.mapControl.GetContinent());
                        this.zoomedView.UIObject.transform.localScale = new Vector3(1f, 0.75f, 1f);
                        this.zoomedView.SetSelectedHandler(new ZoomedRegionView.RegionSelectedHandler(this.OnRegionSelected));
                    }
                    if (this.zoomedView != null)
                    {
                        this.zoomedView.MarkRegion(this.mapControl.GetContinent());
                        // Forcing from to 0 restarts the fade-in from invisible even if an earlier
                        // fade-out was still running.
                        TweenAlpha.Begin(this.zoomedView.UIObject, 0.5f, 1f).from = 0f;
                    }
                    TweenAlpha.Begin(this.DialogObject.GetChild(MessageFactory.LookupString(1648926455)), 0.5f, 0f);
                    TweenAlpha.Begin(this.DialogObject.GetChild(MessageFactory.LookupString(1648923267)), 0.5f, 0f);
                    TweenAlpha.Begin(this.DialogObject.GetChild(MessageFactory.LookupString(1648926436)), 0.5f, 0f);
                    TweenAlpha.Begin(this.DialogObject.GetChild(MessageFactory.LookupString(1648900772)), 0.5f, 0f);
                    TweenAlpha.Begin(this.DialogObject.GetChild(MessageFactory.LookupString(1648926358)), 0.5f, 0f);
                    TweenAlpha.Begin(this.DialogObject.GetChild(MessageFactory.LookupString(1648926340)), 0.5f, 0f);
                    break;
            }
        }
    }

    public float GetZoom()
    {
        return this.mapControl.GetCurrentScale();
    }

    /// <summary>
    /// Does nothing, state included, when zoom equals the current scale. Otherwise level and state
    /// use different cut points: with fitScale 2, minScale 1 and a 4 by 4 map, overviewScale is 1.5
    /// and the level-2 cut is Lerp(2, 4, 0.2) = 2.4, so zoom 1.4 gives level 0 and Overview, 2.2
    /// gives level 1 but ZoomedIn, and 3 gives level 2 and ZoomedIn.
    /// </summary>
    public void SetZoom(float zoom)
    {
        if (this.mapControl.GetCurrentScale() != zoom)
        {
            if (zoom < this.overviewScale)
            {
                this.mapControl.SetZoomLevel(0);
            }
            else if (zoom < Mathf.Lerp(this.fitScale, this.mapControl.GetMaxScale(), 0.2f))
            {
                this.mapControl.SetZoomLevel(1);
            }
            else
            {
                this.mapControl.SetZoomLevel(2);
            }
            // Reads the scale back after ApplyScale instead of reusing zoom, then scales the
            // position by the real ratio so the point at the parent's origin stays put: going from
            // 2 to 3 moves (100, 40, 0) to (150, 60, 0).
            float oldScale = this.mapControl.GetCurrentScale();
            this.mapControl.ApplyScale(zoom);
            this.mapControl.UIObject.transform.localPosition *= this.mapControl.GetCurrentScale() / oldScale;
            if (zoom < this.overviewScale)
            {
                this.SetZoomState(RegionMapDialog.ZoomState.Overview);
            }
            else if (zoom <= this.fitScale)
            {
                this.SetZoomState(RegionMapDialog.ZoomState.Normal);
            }
            else
            {
                this.SetZoomState(RegionMapDialog.ZoomState.ZoomedIn);
            }
            // Runs after the state change so a zoomed view just built by Overview takes the new
            // position and scale at once.
            this.SyncZoomedView();
        }
    }

    public Continent GetCurrentRegion()
    {
        return this.mapControl.GetContinent();
    }

    /// <summary>
    /// Ignores null and the region already shown. Reads zoomedView without a null check, so it runs
    /// after Overview has built the view; both callers here satisfy that, since SetZoomState checks
    /// first and OnRegionSelected is the view's own handler.
    /// </summary>
    public void SetCurrentRegion(Continent region)
    {
        if (this.mapControl.GetContinent() != region && region != null)
        {
            // Pixels per section step are the default section count times 128. A width of 4 gives
            // 512, so a region two columns from GetOrigin() lands 1024 units across in the zoomed view's
            // child space.
            int tileWidth = BundleOffer.Current.DefaultContinentSectionWidth * 128;
            int tileHeight = BundleOffer.Current.DefaultContinentSectionHeight * 128;
            this.mapControl.UIObject.transform.position = this.zoomedView.UIObject.GetChild(MessageFactory.LookupString(1648936409)).transform.TransformPoint(
                (region.GridX - this.zoomedView.GetOrigin().GridX) * tileWidth,
                (region.GridY - this.zoomedView.GetOrigin().GridY) * tileHeight,
                0f);
            // The map moves first, then takes the region; the zoomed view marks it and receives
            // the new position, and the war panels refresh for the new region.
            this.mapControl.SetContinent(region);
            this.zoomedView.MarkRegion(region);
            this.SyncZoomedView();
            this.RefreshWarOptions();
        }
    }

    public ContinentMapControl GetMapView()
    {
        return this.mapControl;
    }

    public bool IsOverlayVisible()
    {
        return this.mapControl.IsGuildOverlayShown();
    }

    /// <summary>
    /// Refreshes the overlay panels only when the flag actually changes.
    /// </summary>
    public void SetOverlayVisible(bool visible)
    {
        if (this.mapControl.IsGuildOverlayShown() != visible)
        {
            this.mapControl.SetGuildOverlay(visible);
            this.RefreshOverlayOptions();
        }
    }

    /// <summary>
    /// With no region nothing changes. Under guild war the panels holding the own-region and
    /// teleport buttons hide and two other children show, with the overlay toggle visible only in
    /// element resource mode; outside war the first two panels return and the overlay toggle is
    /// left as it was.
    /// </summary>
    void RefreshWarOptions()
    {
        if (this.mapControl.GetContinent() != null)
        {
            if (this.mapControl.GetContinent().IsUnderGuildWar)
            {
                this.DialogObject.GetChild(MessageFactory.LookupString(1648926455)).SetActive(false);
                this.DialogObject.GetChild(MessageFactory.LookupString(1648923267)).SetActive(false);
                this.DialogObject.GetChild(MessageFactory.LookupString(1648900772)).SetActive(true);
                this.DialogObject.GetChild(MessageFactory.LookupString(1648926436)).SetActive(true);
                if (this.mapControl.GetContinent().cco != null && this.mapControl.GetContinent().cco.IsElementResourceMode)
                {
                    this.DialogObject.GetChild(MessageFactory.LookupString(1648926340)).SetActive(true);
                }
                else
                {
                    this.DialogObject.GetChild(MessageFactory.LookupString(1648926340)).SetActive(false);
                }
                // Runs last so the overlay state can hide one of the panels just shown.
                this.RefreshOverlayOptions();
            }
            else
            {
                this.DialogObject.GetChild(MessageFactory.LookupString(1648926455)).SetActive(true);
                this.DialogObject.GetChild(MessageFactory.LookupString(1648923267)).SetActive(true);
                this.DialogObject.GetChild(MessageFactory.LookupString(1648900772)).SetActive(false);
                this.DialogObject.GetChild(MessageFactory.LookupString(1648926436)).SetActive(false);
            }
        }
    }

    /// <summary>
    /// Acts only when the region exists, has cco and is in element resource mode. The two overlay
    /// states mirror each other: the overlay child, the toggle's two sub-children and the toggle
    /// label's pivot and text all swap, and while the overlay shows one panel hides, the child
    /// RefreshWarOptions shows under war, otherwise the faction panel.
    /// </summary>
    void RefreshOverlayOptions()
    {
        if (this.mapControl.GetContinent() != null && this.mapControl.GetContinent().cco != null && this.mapControl.GetContinent().cco.IsElementResourceMode)
        {
            if (this.IsOverlayVisible())
            {
                this.DialogObject.GetChild(MessageFactory.LookupString(1648926358)).SetActive(true);
                this.DialogObject.GetChild(MessageFactory.LookupString(1648926340), MessageFactory.LookupString(1648938804)).SetActive(true);
                this.DialogObject.GetChild(MessageFactory.LookupString(1648926340), MessageFactory.LookupString(1648926387)).SetActive(false);
                this.DialogObject.GetChild<UILabel>(MessageFactory.LookupString(1648926340), MessageFactory.LookupString(1648912409)).pivot = UIWidget.Pivot.Left;
                this.DialogObject.GetChild<UILabel>(MessageFactory.LookupString(1648926340), MessageFactory.LookupString(1648912409)).text = Localization.Get(MessageFactory.LookupString(1648926369));
                if (this.mapControl.GetContinent().IsUnderGuildWar)
                {
                    this.DialogObject.GetChild(MessageFactory.LookupString(1648900772)).SetActive(false);
                }
                else
                {
                    this.DialogObject.GetChild(MessageFactory.LookupString(1648926455)).SetActive(false);
                }
            }
            else
            {
                this.DialogObject.GetChild(MessageFactory.LookupString(1648926358)).SetActive(false);
                this.DialogObject.GetChild(MessageFactory.LookupString(1648926340), MessageFactory.LookupString(1648938804)).SetActive(false);
                this.DialogObject.GetChild(MessageFactory.LookupString(1648926340), MessageFactory.LookupString(1648926387)).SetActive(true);
                this.DialogObject.GetChild<UILabel>(MessageFactory.LookupString(1648926340), MessageFactory.LookupString(1648912409)).pivot = UIWidget.Pivot.Right;
                this.DialogObject.GetChild<UILabel>(MessageFactory.LookupString(1648926340), MessageFactory.LookupString(1648912409)).text = Localization.Get(MessageFactory.LookupString(1648934930));
                if (this.mapControl.GetContinent().IsUnderGuildWar)
                {
                    this.DialogObject.GetChild(MessageFactory.LookupString(1648900772)).SetActive(true);
                }
                else
                {
                    this.DialogObject.GetChild(MessageFactory.LookupString(1648926455)).SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Order matters: the map control must exist before RefreshWarOptions and SetZoom read it, and
    /// fitScale, the scale limits and overviewScale must be set before the first SetZoom compares
    /// against them.
    /// </summary>
    protected void _InitializeDialog(Continent region, Material backgroundMaterial, Action callback)
    {
        RegionMapDialog.DialogBindings bindings = new RegionMapDialog.DialogBindings();
        bindings.Region = region;
        bindings.Callback = callback;
        bindings.Owner = this;
        // Blocks input behind the dialog and blurs the full screen.
        base._backgroundMode = UIDialog.BackgroundMode.Blocked;
        base._fullScreenEffect = UIDialog.FullScreenEffect.Blur;
        this.closeCallback = bindings.Callback;
        this.mapControl = new ContinentMapControl(base.DialogObject, backgroundMaterial);
        this.mapControl.UIObject.transform.localScale = new Vector3(1f, 0.75f, 1f);
        this.mapControl.SetContinent(bindings.Region);
        this.RefreshWarOptions();
        UILabel uilabel = this.DialogObject.GetChild<UILabel>(MessageFactory.LookupString(1648935345), MessageFactory.LookupString(1648886201));
        // System regions format the name with a fixed pattern; others use a localized pattern with
        // name and number.
        if (bindings.Region.IsSystem)
        {
            uilabel.text = string.Format(MessageFactory.LookupString(1648926294), Localization.Get(MessageFactory.LookupString(1648926278)), bindings.Region.Name);
        }
        else
        {
            uilabel.text = string.Format(
                Localization.Get(MessageFactory.LookupString(1648926329)),
                bindings.Region.Name,
                bindings.Region.Number,
                Localization.Get(MessageFactory.LookupString(1648926278)));
        }
        // Cream when IsSame holds for the player's continent, otherwise orange.
        uilabel.color = ((bindings.Region.IsSame(PlayerState.Current.Continent)) ? DialogHelper.GetCreamColor() : DialogHelper.GetOrangeColor());
        // FitRegion, CloseMap, ShowOwnRegion, OpenTeleport, ZoomOutToOverview and ToggleOverlay
        // all live on DialogBindings, which carries this dialog as Owner.
        base.DialogObject.GetEventListener(MessageFactory.LookupString(1648947693)).onClick = new UIEventListener.VoidDelegate(bindings.FitRegion);
        base.DialogObject.GetEventListener(MessageFactory.LookupString(1648926229)).onClick = new UIEventListener.VoidDelegate(bindings.CloseMap);
        base.DialogObject.GetChild(MessageFactory.LookupString(1648926455), MessageFactory.LookupString(1648890905)).GetEventListener().onClick = new UIEventListener.VoidDelegate(bindings.ShowOwnRegion);
        base.DialogObject.GetChild(MessageFactory.LookupString(1648923267), MessageFactory.LookupString(1648945380), MessageFactory.LookupString(1648890905)).GetEventListener().onClick = new UIEventListener.VoidDelegate(bindings.OpenTeleport);
        base.DialogObject.GetChild(MessageFactory.LookupString(1648935345), MessageFactory.LookupString(1648923088)).GetEventListener().onClick = new UIEventListener.VoidDelegate(bindings.ZoomOutToOverview);
        base.DialogObject.GetChild(MessageFactory.LookupString(1648926340)).GetEventListener().onClick = new UIEventListener.VoidDelegate(bindings.ToggleOverlay);
        // fitScale makes the map fill the screen height: a 720-pixel screen over a 960-pixel map
        // gives 0.75.
        this.fitScale = ScreenInfo.GetSize().y / this.mapControl.GetMapPixelHeight();
        // Max grows with map size: a 4 by 2 section map allows 0.75 × 6 / 4 = 1.125, min is 0.375,
        // and overviewScale lands halfway between fit and min at 0.5625.
        this.mapControl.SetMaxScale(this.fitScale * (this.mapControl.GetWidthInSections() + this.mapControl.GetHeightInSections()) / 4f);
        this.mapControl.SetMinScale(this.fitScale * 0.5f);
        this.overviewScale = Mathf.Lerp(this.fitScale, this.mapControl.GetMinScale(), 0.5f);
        // Presetting Normal means the first SetZoom to fitScale starts no fades and no region
        // lookup.
        this.zoomState = RegionMapDialog.ZoomState.Normal;
        this.SetZoom(this.fitScale);
        // Centres the map across the width: a 1280-wide screen with a 960-wide map gives x = 160.
        this.mapControl.UIObject.transform.localPosition = new Vector3((ScreenInfo.GetSize().x - this.mapControl.GetMapPixelWidth()) / 2f, 0f, 0f);
        // When ccq exists the zoom shrinks to fit it: 4 by 2 sections against an 8 by 6 ccq gives
        // min(0.5, 0.333) = 0.333, times 1 − 4/80 = 0.95 for a section width of 4, about 0.317.
        // Zoom 0.75 drops to about 0.24, below overviewScale 0.5625, so the dialog opens in
        // Overview; the min scale then shrinks by the same factor.
        if (bindings.Region.ccq != null)
        {
            float factor = Math.Min((float)this.mapControl.GetWidthInSections() / (float)bindings.Region.ccq.Width, (float)this.mapControl.GetHeightInSections() / (float)bindings.Region.ccq.Height) *
                        (1f - bindings.Region.ContinentSectionWidth / (bindings.Region.ccq.Width * 10f));
            this.SetZoom(this.GetZoom() * factor);
            this.mapControl.SetMinScale(this.mapControl.GetMinScale() * factor);
        }
        // Drag, pinch and scroll handlers register with 100 as the first argument; _DestroyDialog
        // removes them, and each returns false once the dialog is disposed.
        Mineria.HumanInput.TouchGestureListener.RegisterDragHandler(100, new Mineria.HumanInput.TouchGestureListener.DragHandler(this.OnDrag));
        Mineria.HumanInput.TouchGestureListener.RegisterPinchHandler(100, new Mineria.HumanInput.TouchGestureListener.PinchHandler(this.OnPinch));
        Mineria.HumanInput.TouchGestureListener.RegisterScrollWheelHandler(100, new Mineria.HumanInput.TouchGestureListener.ScrollWheelHandler(this.OnScrollWheel));
        // Drag and pinch are also taken from UI events; scroll is not.
        Mineria.HumanInput.TouchGestureListener.ListenToEventsFromUI(new Mineria.HumanInput.TouchGestureListener.DragHandler(this.OnDrag), true);
        Mineria.HumanInput.TouchGestureListener.ListenToEventsFromUI(new Mineria.HumanInput.TouchGestureListener.PinchHandler(this.OnPinch), true);
        // FitRegion is deferred by 0.1 s, after all the setup above has run.
        Mineria.Utils.UpdateManager.BeginInvoke(new Action(bindings.FitRegion), 0.1f);
        // All four faction labels start orange; the player's own faction label is then picked and
        // recoloured.
        this.DialogObject.GetChild<UILabel>(MessageFactory.LookupString(1648926455), MessageFactory.LookupString(1648921600), MessageFactory.LookupString(1648912409)).color = DialogHelper.GetOrangeColor();
        this.DialogObject.GetChild<UILabel>(MessageFactory.LookupString(1648926455), MessageFactory.LookupString(1648921655), MessageFactory.LookupString(1648912409)).color = DialogHelper.GetOrangeColor();
        this.DialogObject.GetChild<UILabel>(MessageFactory.LookupString(1648926455), MessageFactory.LookupString(1648921610), MessageFactory.LookupString(1648912409)).color = DialogHelper.GetOrangeColor();
        this.DialogObject.GetChild<UILabel>(MessageFactory.LookupString(1648926455), MessageFactory.LookupString(1648921635), MessageFactory.LookupString(1648912409)).color = DialogHelper.GetOrangeColor();
        UILabel uilabel2 = null;
        switch (PlayerState.Current.Faction)
        {
            case FactionEnum.Elf:
                uilabel2 = this.DialogObject.GetChild<UILabel>(MessageFactory.LookupString(1648926455), MessageFactory.LookupString(1648921600), MessageFactory.LookupString(1648912409));
                break;
            case FactionEnum.Undead:
                uilabel2 = this.DialogObject.GetChild<UILabel>(MessageFactory.LookupString(1648926455), MessageFactory.LookupString(1648921655), MessageFactory.LookupString(1648912409));
                break;
            case FactionEnum.Human:
                uilabel2 = this.DialogObject.GetChild<UILabel>(MessageFactory.LookupString(1648926455), MessageFactory.LookupString(1648921610), MessageFactory.LookupString(1648912409));
                break;
            case FactionEnum.Orc:
                uilabel2 = this.DialogObject.GetChild<UILabel>(MessageFactory.LookupString(1648926455), MessageFactory.LookupString(1648921635), MessageFactory.LookupString(1648912409));
                break;
        }
        // Matching codes disable UILocalize so it does not overwrite the custom text, which turns
        // green; otherwise the label turns cream. This check compares Code, while the title colour
        // above uses IsSame.
        if (bindings.Region.Code == PlayerState.Current.Continent.Code)
        {
            uilabel2.GetComponent<UILocalize>().enabled = false;
            uilabel2.text = string.Format(
                MessageFactory.LookupString(1648886822),
                PlayerState.Current.FactionName,
                Localization.Get(MessageFactory.LookupString(1648926210)));
            uilabel2.color = DialogHelper.GetGreenColor();
        }
        else
        {
            uilabel2.color = DialogHelper.GetCreamColor();
        }
        // The update callback registers only while the server time is before eyw or eyx; calling
        // OnUpdate right away shows the timer without waiting a frame.
        DateTime dateTime = ServerClock.GetTime();
        if (bindings.Region.cco != null && (dateTime < bindings.Region.cco.eyw || dateTime < bindings.Region.cco.eyx))
        {
            Mineria.Utils.UpdateManager.RegisterCallback(this, Mineria.Utils.UpdateManager.UpdateGroup.Default);
            this.OnUpdate();
        }
    }

    /// <summary>
    /// Removal passes fresh delegates, which match because delegates with the same target and
    /// method compare equal. Handlers go first, then the map control and zoomed view are released,
    /// then the update callback, before the base teardown.
    /// </summary>
    protected override void _DestroyDialog()
    {
        Mineria.HumanInput.TouchGestureListener.UnregisterDragHandler(new Mineria.HumanInput.TouchGestureListener.DragHandler(this.OnDrag));
        Mineria.HumanInput.TouchGestureListener.UnregisterPinchHandler(new Mineria.HumanInput.TouchGestureListener.PinchHandler(this.OnPinch));
        Mineria.HumanInput.TouchGestureListener.UnregisterScrollWheelHandler(new Mineria.HumanInput.TouchGestureListener.ScrollWheelHandler(this.OnScrollWheel));
        Mineria.HumanInput.TouchGestureListener.UnregisterTapHandler(new Mineria.HumanInput.TouchGestureListener.TapHandler(this.OnTap));
        PrefabUtils.ReleaseObject<ContinentMapControl>(ref this.mapControl);
        PrefabUtils.ReleaseObject<ZoomedRegionView>(ref this.zoomedView);
        Mineria.Utils.UpdateManager.UnregisterCallback(this, Mineria.Utils.UpdateManager.UpdateGroup.Default);
        base._DestroyDialog();
    }

    /// <summary>
    /// Five steps 0.02 s apart, so at least 0.1 s, lerp the zoom toward targetZoom and the position
    /// toward zero; isTweening blocks taps meanwhile.
    /// </summary>
    IEnumerator ZoomTween(float targetZoom)
    {
        this.isTweening = true;
        float startZoom = this.GetZoom();
        Vector3 startPosition = this.mapControl.UIObject.transform.localPosition;
        for (int step = 1; step <= 5; step++)
        {
            this.SetZoom(Mathf.Lerp(startZoom, targetZoom, (float)step / 5f));
            this.mapControl.UIObject.transform.localPosition = Vector3.Lerp(startPosition, Vector3.zero, (float)step / 5f);
            this.SyncZoomedView();
            yield return new WaitForSeconds(0.02f);
        }
        this.isTweening = false;
    }

    /// <summary>
    /// Start records the map position and the pixels per unit and highlights the tile under the
    /// finger; Progress moves the map by the finger offset in units; Stop clears the highlight.
    /// </summary>
    bool OnDrag(Mineria.HumanInput.TouchGesturePhase phase, Vector3 start, Vector3 current)
    {
        if (!this._isDisposed)
        {
            switch (phase)
            {
                case Mineria.HumanInput.TouchGesturePhase.Start:
                    this.dragStartPosition = this.mapControl.UIObject.transform.localPosition;
                    this.dragScale = ScreenInfo.GetPixelsPerUnit();
                    Vector3 vector = this.mapControl.UIObject.GetChild(MessageFactory.LookupString(1648910359)).transform.InverseTransformPoint(UICamera.currentCamera.ScreenToWorldPoint(start));
                    // The map lies in that child's x-z plane, so z goes into y before the Vector2
                    // cast drops z.
                    vector.y = vector.z;
                    this.mapControl.HighlightTileAt((Vector2)vector);
                    break;
                case Mineria.HumanInput.TouchGesturePhase.Progress:
                    // A 200-pixel drag at 2 pixels per unit moves the map 100 units from where the
                    // drag began, not from its last position.
                    this.mapControl.UIObject.transform.localPosition = this.dragStartPosition + (current - start) / this.dragScale;
                    this.mapControl.RefreshMarkers(false);
                    this.SyncZoomedView();
                    break;
                case Mineria.HumanInput.TouchGesturePhase.Stop:
                    this.mapControl.ClearHighlight();
                    break;
            }
        }
        return !this._isDisposed;
    }

    /// <summary>
    /// Zoom follows the ratio of finger distances applied to the start zoom: fingers 100 apart at
    /// zoom 1.5 that spread to 150 give 2.25.
    /// </summary>
    bool OnPinch(Mineria.HumanInput.TouchGesturePhase phase, Vector3 startFirst, Vector3 startSecond, Vector3 currentFirst, Vector3 currentSecond)
    {
        if (!this._isDisposed)
        {
            switch (phase)
            {
                case Mineria.HumanInput.TouchGesturePhase.Start:
                    this.pinchStartZoom = this.GetZoom();
                    break;
                case Mineria.HumanInput.TouchGesturePhase.Progress:
                    this.SetZoom(this.pinchStartZoom * Vector3.Distance(currentSecond, currentFirst) / Vector3.Distance(startSecond, startFirst));
                    break;
            }
        }
        return !this._isDisposed;
    }

    /// <summary>
    /// Ignored while ZoomTween runs; otherwise maps the tap into the tile plane the same way a drag
    /// start does and passes it to OnTileClicked.
    /// </summary>
    bool OnTap(Vector3 position)
    {
        if (!this._isDisposed && !this.isTweening)
        {
            Vector3 vector = this.mapControl.UIObject.GetChild(MessageFactory.LookupString(1648910359)).transform.InverseTransformPoint(UICamera.currentCamera.ScreenToWorldPoint(position));
            vector.y = vector.z;
            this.mapControl.OnTileClicked((Vector2)vector);
        }
        return !this._isDisposed;
    }

    /// <summary>
    /// Each wheel event moves zoom by a fixed 0.05 whatever the size of delta, so 1.5 becomes 1.55
    /// or 1.45; a delta of zero takes the negative step.
    /// </summary>
    bool OnScrollWheel(float delta)
    {
        if (!this._isDisposed)
        {
            float zoom = this.GetZoom();
            float step = ((delta > 0f) ? 0.05f : -0.05f);
            this.SetZoom(zoom + step);
        }
        return !this._isDisposed;
    }

    /// <summary>
    /// Copies position and scale from the map control to the zoomed view once that view exists.
    /// </summary>
    void SyncZoomedView()
    {
        if (this.zoomedView != null)
        {
            this.zoomedView.UIObject.transform.localPosition = this.mapControl.UIObject.transform.localPosition;
            this.zoomedView.SetScale(this.mapControl.GetCurrentScale());
        }
    }

    /// <summary>
    /// Passing the current zoom keeps the scale fixed, since Lerp between equal values returns that
    /// value and SetZoom then does nothing, so the tween only slides the map to the origin.
    /// </summary>
    void OnRegionSelected(Continent region)
    {
        this.SetCurrentRegion(region);
        Mineria.Utils.UpdateManager.BeginCoroutine(this.ZoomTween(this.GetZoom()));
    }

    /// <summary>
    /// Looks up and caches the timer widgets and its click handler on the first call. Before eyw
    /// the label counts down to eyw with sprite 1, then down to eyx with sprite 0; past both the
    /// timer hides and the callback unregisters itself.
    /// </summary>
    public void OnUpdate()
    {
        if (!this.IsDisposed)
        {
            if (this.timerObject == null)
            {
                this.timerObject = this.DialogObject.GetChild(MessageFactory.LookupString(1648926260));
                this.timerLabel = this.timerObject.GetChild<UILabel>(MessageFactory.LookupString(1648912465));
                this.timerSprite = this.timerObject.GetChild<UI2DSprite>(MessageFactory.LookupString(1648936524));
                this.timerSprites = this.timerSprite.GetComponent<UISpriteArray>();
                this.timerObject.GetEventListener().onClick = new UIEventListener.VoidDelegate(this.OnTimerClicked);
            }
            DateTime dateTime = ServerClock.GetTime();
            if (this.mapControl.GetContinent() != null && this.mapControl.GetContinent().cco != null)
            {
                if (dateTime < this.mapControl.GetContinent().cco.eyw)
                {
                    this.timerObject.SetActive(true);
                    this.timerLabel.text = TimeFormatter.Format(this.mapControl.GetContinent().cco.eyw - dateTime);
                    this.timerSprite.sprite2D = this.timerSprites.Sprites[1];
                }
                else if (dateTime < this.mapControl.GetContinent().cco.eyx)
                {
                    this.timerObject.SetActive(true);
                    this.timerLabel.text = TimeFormatter.Format(this.mapControl.GetContinent().cco.eyx - dateTime);
                    this.timerSprite.sprite2D = this.timerSprites.Sprites[0];
                }
                else
                {
                    this.timerObject.SetActive(false);
                    Mineria.Utils.UpdateManager.UnregisterCallback(this, Mineria.Utils.UpdateManager.UpdateGroup.Default);
                }
            }
        }
        else
        {
            // A disposed dialog drops its own update registration.
            Mineria.Utils.UpdateManager.UnregisterCallback(this, Mineria.Utils.UpdateManager.UpdateGroup.Default);
        }
    }

    /// <summary>
    /// Creates the dialog under DialogHelper's root object with DialogHelper.BackgroundMaterial,
    /// both read at call time, and forwards region and callback.
    /// </summary>
    public static RegionMapDialog OpenRegionMap(Continent region, Action callback)
    {
        return UIDialog.CreateDialog<RegionMapDialog>(DialogHelper.GetRootObject(), MessageFactory.LookupString(1648926243), region, DialogHelper.BackgroundMaterial, callback);
    }

    /// <summary>
    /// Shows a brief message for the same two windows OnUpdate tracks; past both it shows nothing.
    /// </summary>
    void OnTimerClicked(GameObject sender)
    {
        DateTime dateTime = ServerClock.GetTime();
        if (this.mapControl.GetContinent() != null && this.mapControl.GetContinent().cco != null)
        {
            if (dateTime < this.mapControl.GetContinent().cco.eyw)
            {
                MessageBox2.ShowBriefly(Localization.Format(MessageFactory.LookupString(1648927169), TimeFormatter.Format(this.mapControl.GetContinent().cco.eyw - dateTime)));
            }
            else if (dateTime < this.mapControl.GetContinent().cco.eyx)
            {
                MessageBox2.ShowBriefly(Localization.Format(MessageFactory.LookupString(1648927200), TimeFormatter.Format(this.mapControl.GetContinent().cco.eyx - dateTime)));
            }
        }
    }

    /// <summary>
    /// Created in _InitializeDialog and released in _DestroyDialog.
    /// </summary>
    private ContinentMapControl mapControl;

    /// <summary>
    /// Null until the first Overview state.
    /// </summary>
    private ZoomedRegionView zoomedView;

    private Action closeCallback;

    /// <summary>
    /// Below this zoom the dialog is in Overview; set to three quarters of fitScale at setup.
    /// </summary>
    private float overviewScale;

    /// <summary>
    /// Zoom at which the map height equals the screen height; the boundary between Normal and
    /// ZoomedIn.
    /// </summary>
    private float fitScale;

    private RegionMapDialog.ZoomState zoomState;

    /// <summary>
    /// True while ZoomTween runs.
    /// </summary>
    private bool isTweening;

    /// <summary>
    /// Pixels per unit captured at drag start, used as the divisor for the drag offset.
    /// </summary>
    private float dragScale;

    private Vector3 dragStartPosition;

    /// <summary>
    /// Zoom at pinch start; each Progress scales this rather than the latest zoom.
    /// </summary>
    private float pinchStartZoom;

    /// <summary>
    /// Timer widgets found and cached by the first OnUpdate.
    /// </summary>
    private GameObject timerObject;

    private UILabel timerLabel;

    private UI2DSprite timerSprite;

    private UISpriteArray timerSprites;

    private sealed partial class DialogBindings
    {
        public DialogBindings()
        {
        }

        /// <summary>
        /// Filled once in _InitializeDialog; the button handlers bound there read region, callback
        /// and owner from it.
        /// </summary>
        internal Continent Region;

        internal Action Callback;

        internal RegionMapDialog Owner;
    }
}
