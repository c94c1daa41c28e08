/*
 * Builds a horizontal scroll strip of troop items for an army, with a marker that slides to the
 * selected item, and raises a selection event when the choice changes. The constructor makes one
 * item per troop with a click handler that updates the selection. It adds a display-only hero card
 * when the army has a hero and pads the row with empty slot panels up to one screen-width page. It
 * then lays everything out and anchors the panel to the given view. Highlighting is forwarded to
 * every item. Disposal frees items, slots, hero card and event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mineria.GUI;
using ServiceHub.Model;
using Mineria.Data;
using UnityEngine;
using ServiceHub.GUI.Control;

public sealed class TroopSelectionPanel : Mineria.GUI.UIControl
{
    #region variables

    private int itemSize;
    private Troop selectedTroop = null;
    private List<TroopItem> troopItems;
    private List<GameObject> emptySlots;
    private GameObject selectionMarker;
    private HeroCard heroCard;
    private DisposableEvent selectionChanged = new DisposableEvent();

    /// <summary>
    /// Mirrored onto every non-null troop item; SetHighlighted only touches the items when the
    /// value actually changes.
    /// </summary>
    private bool highlighted = false;
    public bool IsHighlighted()
    {
        return this.highlighted;
    }

    public void SetHighlighted(bool a)
    {
        if (this.highlighted != a)
        {
            this.highlighted = a;
            for (int i = 0; i < this.troopItems.Count; i++)
            {
                if (this.troopItems[i] != null)
                {
                    this.troopItems[i].SetHighlighted(this.highlighted);
                }
            }
        }
    }

    #endregion

    #region constructors

    public TroopSelectionPanel(Army army, GameObject view, IGridSource unitFactory, int size)
        : base("spr-ese", view)
    {
        this.itemSize = size;
        UIScrollView scroll = base._gameObject.GetChild<UIScrollView>("ScrollView");

        // The "clear" child is the selection marker, sized 8 units larger than an item to frame
        // it; e.g. 108 for an item size of 100.
        this.selectionMarker = scroll.gameObject.FindChildByName("clear");
        this.selectionMarker.SetWidgetSize(this.itemSize + 8, this.itemSize + 8);

        scroll.gameObject.GetChild("panel").SetWidgetSize(this.itemSize, this.itemSize);

        this.troopItems = new List<TroopItem>();

        for (int i = 0; i < army.Troops.Length; i++)
        {
            Troop t = army.Troops[i];

            TroopItem cv = new TroopItem(t, scroll.gameObject, unitFactory);
            cv.UIObject.GetComponent<UIDragScrollView>().scrollView = scroll;
            // Each handler captures its own troop t and item cv. Selecting a null troop shows the
            // empty slots, and any other troop hides them; emptySlots is assigned further down in
            // this constructor.
            cv.UIObject.GetEventListener().onClick = (go) =>
            {
                this.selectedTroop = t;

                for (int j = 0; j < this.emptySlots.Count; j++)
                {
                    if (this.emptySlots[j] != null)
                    {
                        this.emptySlots[j].SetActive(t == null);
                    }
                }

                // The marker glides over 0.15 seconds to the clicked item, then listeners are
                // called with this panel as sender and a null argument.
                TweenPosition.Begin(this.selectionMarker, 0.15f, cv.UIObject.transform.localPosition);
                this.selectionChanged.Invoke(this, null);
            };

            cv.SetWidth(this.itemSize);
            cv.SetHeight(this.itemSize);
            this.troopItems.Add(cv);

            cv.UIObject.AddDraggableComponents(cv.UIObject, new Vector3(-50, 82, 0), i);

            // Only the first non-null troop becomes the initial selection.
            if (this.selectedTroop == null)
            {
                this.selectedTroop = t;
            }
        }

        UIWidget heroSmallWidget = null;
        if (army.Hero != null)
        {
            heroCard = new HeroCard(this.UIObject, unitFactory);
            heroCard.SetHero(army.Hero);
            heroCard.SetInteractive(false);
            heroCard.SetShowStats(false);

            // The card is display-only: button scaling, press-and-hold, drag scrolling and click
            // sound are all switched off.
            heroCard.UIObject.GetComponent<UIButtonScale>().enabled = false;
            heroCard.UIObject.GetComponent<PressAndHold>().enabled = false;
            heroCard.UIObject.GetComponent<UIDragScrollView>().enabled = false;
            heroCard.UIObject.GetComponent<DarkTonic.MasterAudio.ButtonClicker>().enabled = false;

            heroSmallWidget = heroCard.UIObject.GetComponent<UIWidget>();
            heroSmallWidget.topAnchor.target = this.UIObject.transform;
            heroSmallWidget.bottomAnchor.target = this.UIObject.transform;
            heroSmallWidget.leftAnchor.target = this.UIObject.transform;
            heroSmallWidget.rightAnchor.target = this.UIObject.transform;

            // Anchored with relative 1 and offsets 0 and 140 on top and bottom, the card fills a
            // 140-unit band above the panel's top edge, from 100 to 240 units right of its left
            // edge.
            heroSmallWidget.leftAnchor.Set(0f, 100f);
            heroSmallWidget.rightAnchor.Set(0f, 240f);
            heroSmallWidget.bottomAnchor.Set(1f, 0f);
            heroSmallWidget.topAnchor.Set(1f, 140f);

            DepthSorter.ForceUpdateUI(heroSmallWidget.gameObject);
        }

        this.emptySlots = new List<GameObject>();

        {
            // pageSize is how many item spacings fit in the screen width less 160. E.g. width 1280
            // and size 100 give floor(1120 / 112) = 10, so 6 troops get 4 empty slots, while 10 or
            // more troops get none.
            int pageSize = (int)Math.Floor((ScreenInfo.GetSize().x - 160f) / this.GetItemSpacing());
            for (int i = army.Troops.Length; i < pageSize; i++)
            {
                GameObject go = PrefabUtils.AddPrefabChild("panel", scroll.gameObject);

                go.SetWidgetSize(itemSize, itemSize);

                this.emptySlots.Add(go);
            }
        }

        this.LayoutItems();

        this.selectionMarker.transform.localPosition = new Vector3(20, 120, 0);

        scroll.ResetPosition();

        // The arrow is adjusted only when padding was added, that is when the troops fit within
        // one page.
        if (this.emptySlots.Count > 0)
        {
            ScrollViewArrow arrow = _gameObject.GetChild<ScrollViewArrow>("arrow");
            arrow.Threshold = -0.1f;
            arrow.UpdateArrowState();
        }

        // The panel spans the view's full width, and vertically from 8 units above the view's
        // bottom to itemSize + 36 above it; e.g. 136 for size 100.
        UIWidget w = this.UIObject.GetComponent<UIWidget>();
        w.topAnchor.target = view.transform;
        w.bottomAnchor.target = view.transform;
        w.leftAnchor.target = view.transform;
        w.rightAnchor.target = view.transform;

        w.leftAnchor.Set(0f, 0f);
        w.rightAnchor.Set(1f, 0);
        w.bottomAnchor.Set(0, 8);
        w.topAnchor.Set(0, this.itemSize + 36);

        DepthSorter.ForceUpdateUI(w.gameObject);
    }

    private int GetItemSpacing()
    {
        // A 12-unit gap is added to the item size; both the layout and the page count use this
        // spacing.
        return this.itemSize + 12;
    }

    #endregion

    #region public properties and methods

    public Troop GetSelectedTroop()
    {
        return this.selectedTroop;
    }

    public void AddSelectionChangedHandler(EventHandler a)
    {
        this.selectionChanged.Register(a);
    }

    public void RemoveSelectionChangedHandler(EventHandler a)
    {
        this.selectionChanged.Unregister(a);
    }

    public void SelectTroopType(int a)
    {
        for (int i = 0; i < this.troopItems.Count; i++)
        {
            // Every item of that type is selected in turn, so with duplicates the last match wins
            // and the event fires once per match. No match leaves the selection unchanged. Unlike
            // a click, this leaves the empty slots' visibility as it is.
            if (this.troopItems[i].GetTroop().Type == a)
            {
                this.selectedTroop = this.troopItems[i].GetTroop();
                TweenPosition.Begin(this.selectionMarker, 0.15f, this.troopItems[i].UIObject.transform.localPosition);
                this.selectionChanged.Invoke(this, null);
            }
        }
    }

    #endregion

    #region private methods

    private void LayoutItems()
    {
        for (int i = 0; i < this.troopItems.Count; i++)
        {
            // Items share the row y = 120, starting at x = 20, one spacing apart; e.g. size 100
            // puts troops at 20, 132 and 244.
            this.troopItems[i].UIObject.transform.localPosition = new Vector3(20 + (i * this.GetItemSpacing()), 120, 0);
        }

        for (int i = 0; i < this.emptySlots.Count; i++)
        {
            // Empty slots continue the row after the last troop; with three troops of size 100 the
            // first slot sits at x = 356.
            this.emptySlots[i].transform.localPosition = new Vector3(20 + ((i + this.troopItems.Count) * this.GetItemSpacing()), 120, 0);
        }

        this._gameObject.GetChild<UIScrollView>("ScrollView").ResetPosition();
    }
    #endregion

    #region UIControl

    protected override void _DisposeInternal()
    {
        // Items are disposed and slots destroyed first, then the hero card and event are released,
        // and the base disposal runs last.
        if (this.troopItems != null)
        {
            for (int i = 0; i < this.troopItems.Count; i++)
            {
                this.troopItems[i].Dispose();
            }

            this.troopItems.Clear();
        }

        if (this.emptySlots != null)
        {
            for (int i = 0; i < this.emptySlots.Count; i++)
            {
                UnityEngine.Object.Destroy(this.emptySlots[i]);
            }

            this.emptySlots.Clear();
        }

        PrefabUtils.ReleaseObject<HeroCard>(ref this.heroCard);
        this.selectionChanged.Dispose();

        base._DisposeInternal();
    }

    #endregion
}
