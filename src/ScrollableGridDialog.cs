/*
 * Lays out a dialog's Controls as a grid of cells inside a scrolling area sized to the host's
 * view, with an optional currency header above it. _InitializeDialog creates the Controls list,
 * hands the scroll area to the subclass through _InitializeBadges, sizes the area, then runs one
 * of three layouts chosen by Layout. Each layout derives cell size and padding from the area and
 * calls PlaceCell for every control. When the header is shown, player and main-city change events
 * keep the currency labels current until _DestroyDialog unsubscribes. ItemCountListItem fills a
 * count label and a localized title label from ItemData.
 */
using System;
using System.ComponentModel;
using Mineria;
using Mineria.Data;
using Mineria.GUI;
using UnityEngine;
/// <summary>
/// Subclasses provide BackAction and _InitializeBadges, which _InitializeDialog calls with the
/// scroll area object and its state argument.
/// </summary>
public abstract class ScrollableGridDialog : UIDialog, IHostedDialog {
    /// <summary>
    /// List order is placement order, and _DestroyDialog disposes every entry.
    /// </summary>
    protected System.Collections.Generic.List<UIControl> Controls;
    /// <summary>
    /// When true, the layouts stretch cells along the divided axis and keep CellPadding. When
    /// false, they keep CellSize and spread the leftover space into the padding.
    /// </summary>
    protected bool FixedCellSpacing;
    protected bool ShowResourceHeader;
    protected bool IsCompact;
    UILabel headerLabel;
    UIWidget scrollArea;
    protected UIScrollView ContentScrollView;
    /// <summary>
    /// Determines the priority of which dimension of the dialog to shrink/enlarge.
    /// </summary>
    protected LayoutMode Layout = LayoutMode.Both;
    /// <summary>
    /// Each layout works on copies of these two values and adjusts only the axis it divides, so the
    /// fields themselves stay as set.
    /// </summary>
    protected Vector2 CellPadding = new Vector2(30, 30);
    protected Vector2 CellSize = new Vector2(428, 428);
    /// <summary>
    /// Vertical fixes the row count and grows sideways, Horizontal fixes the column count and grows
    /// downward, and Both fixes rows and honours row breaks.
    /// </summary>
    public enum LayoutMode { Horizontal, Vertical, Both };
    /// <inheritdoc/>
    public abstract IHostedDialogBackAction BackAction { get; }
    protected abstract void _InitializeBadges(GameObject badgeRoot, object state);
    public string GetTitle()       { return _host.Title; }
    public void SetTitle(string title) { _host.Title = title; }
    /// <inheritdoc/>
    public bool OnBack(IHostingDialog host) { return true; }
    /// <inheritdoc/>
    public void OnRemoved(IHostingDialog host, IHostedDialog dialog) { Dispose(); }
    /// <inheritdoc/>
    public UIDialog Dialog { get { return this; } }
    /// <summary>
    /// headerLabel is looked up in _InitializeDialog, so these throw a NullReferenceException if
    /// called before it.
    /// </summary>
    public string GetLabelText()    { return headerLabel.text; }
    public void SetLabelText(string text)  { headerLabel.text = text; }
    /// <summary>
    /// Initializes the dialog.
    /// </summary>
    /// <param name="state">Passed on to the badge initialization.</param>
    protected void _InitializeDialog(object state) {
        scrollArea = DialogObject.GetChild<UIWidget>("ScrollArea", "fullarea");
        ContentScrollView = DialogObject.GetChild<UIScrollView>("ScrollArea");
        headerLabel = DialogObject.GetChild<UILabel>("fullarea/HeaderLabel");
        // Controls must exist before _InitializeBadges runs so that anything added there is laid
        // out right after.
        Controls = new System.Collections.Generic.List<UIControl>();
        _InitializeBadges(scrollArea.gameObject, state);
        UpdateScrollArea();
        UIPanel panel = ContentScrollView.GetComponent<UIPanel>();
        // Shifts the clip panel down by half the header height only when the header is hidden,
        // plus half the host view's y offset either way. The header height is integer-divided, so
        // 45 gives -22.
        panel.transform.localPosition = new Vector3(0, (ShowResourceHeader ? 0 : GetHeaderHeight() / -2) + _host.ViewRect.y / 2f);
        panel.baseClipRegion = new Vector4(0, 0, scrollArea.width, scrollArea.height);
        // The first layout leaves the scroll position alone; only RelayoutDialog resets it.
        Relayout(false);
        if (ShowResourceHeader) {
            PlayerState.Current.PropertyChanged += OnPlayerPropertyChanged;
            PlayerState.Current.MainCity.PropertyChanged += OnPlayerPropertyChanged;
            UpdateCurrencyLabels();
        } else {
            DialogObject.GetChild("currency area").SetActive(false);
        }
    }
    /// <summary>
    /// Call after changing Controls or the layout fields. Unlike the first layout, this resets the
    /// scroll position.
    /// </summary>
    protected void RelayoutDialog() { Relayout(true); }
    void Relayout(bool resetPosition) {
        UpdateScrollArea();
        if (resetPosition) ContentScrollView.ResetPosition();
        switch (Layout) {
        case LayoutMode.Vertical: LayoutFixedRows(scrollArea, ContentScrollView); break;
        case LayoutMode.Horizontal: LayoutFixedColumns(scrollArea, ContentScrollView); break;
        case LayoutMode.Both: LayoutColumns(scrollArea, ContentScrollView); break;
        }
        // Reset again because the layout step may have changed the area's width or height.
        if (resetPosition) ContentScrollView.ResetPosition();
    }
    void UpdateScrollArea() {
        scrollArea.width = (int)_host.ViewRect.width;
        // The header is subtracted only when shown: a view 1200 high with a header 105 high gives
        // 1095.
        scrollArea.height = (int)(_host.ViewRect.height - (ShowResourceHeader ? GetHeaderHeight() : 0));
        // Moves the area left and up by half its size. PlaceCell then counts x rightward and y
        // downward as negative from that point.
        scrollArea.transform.localPosition = new Vector3(scrollArea.width / -2, scrollArea.height / 2);
    }
    /// <summary>
    /// Adds 5 to the currency area widget's height.
    /// </summary>
    int GetHeaderHeight() { return DialogObject.GetChild<UIWidget>("currency area").height + 5; }
    /// <summary>
    /// A control counts as a break only if it is a RowBreakControl and its check call returns true.
    /// </summary>
    bool IsRowBreak(UIControl control) {
        RowBreakControl breakControl = control as RowBreakControl;
        return breakControl != null && breakControl.__nde5270e14ff04bda79d9d56d();
    }
    void LayoutFixedRows(UIWidget area, UIScrollView scrollView) {
        Vector2 areaSize = new Vector2(area.width, area.height);
        Vector2 cellSize;
        Vector2 padding;
        cellSize = CellSize;
        padding = CellPadding;
        {
            // This is the number of rows that fit, at least 1. Height 1000 with padding 30 and
            // cell 428 gives (int)(970 / 458) = 2.
            int rows = Math.Max(1, (int)((areaSize.y - CellPadding.y) / (CellPadding.y + CellSize.y)));
            // Fixed spacing stretches cells to 970 / 2 - 30 = 455 high. Otherwise the y padding
            // becomes (1000 - 856) / 3 = 48.
            if (FixedCellSpacing) {
                cellSize.y = (areaSize.y - CellPadding.y) / rows - CellPadding.y;
            } else {
                padding.y = (areaSize.y - CellSize.y * rows) / (rows + 1);
            }
            // Ceiling division: 5 controls in 2 rows need 3 columns, and no controls give 0
            // columns.
            int columns = (Controls.Count + (rows - 1)) / rows;
            float contentWidth = (cellSize.x + padding.x) * columns + padding.x;
            Vector2 offset;
            offset = Vector2.zero;
            // Content that fits is centred through offset.x. Wider content widens the area
            // instead: 3 columns of 428 with padding 30 need 1404.
            if (contentWidth <= areaSize.x) {
                offset.x = (areaSize.x - contentWidth) / 2;
            } else {
                area.width = (int)contentWidth;
            }
            int index;
            index = 0;
            int row, column;
            // Fills row by row. With 2 rows and 3 columns, indices 0 to 2 go on row 0 and 3 to 4
            // on row 1.
            for (row = 0; row < rows; row++) {
                for (column = 0; column < columns; column++) {
                    if (index < Controls.Count) PlaceCell(Controls[index].UIObject, scrollView, offset, padding, cellSize, row, column);
                    index++;
                }
            }
        }
    }
    /// <summary>
    /// Used for LayoutMode.Both. Rows are fixed by the height as in LayoutFixedRows, but controls
    /// fill column by column and each row break takes a whole column.
    /// </summary>
    void LayoutColumns(UIWidget area, UIScrollView scrollView) {
        int row, column, rows, index, count;
        Vector2 areaSize = new Vector2(area.width, area.height);
        Vector2 cellSize, padding;
        cellSize = CellSize;
        padding = CellPadding;
        {
            rows = Math.Max(1, (int)((areaSize.y - CellPadding.y) / (CellPadding.y + CellSize.y)));
            if (FixedCellSpacing) {
                cellSize.y = (areaSize.y - CellPadding.y) / rows - CellPadding.y;
            } else {
                padding.y = (areaSize.y - CellSize.y * rows) / (rows + 1);
            }
            // A break cell spans all rows and the gaps between them: 2 rows of 428 with padding 30
            // give 886.
            Vector2 breakSize = cellSize;
            breakSize.y = cellSize.y * rows + CellPadding.y * (rows - 1);
            // This first pass only counts columns. It must step row and column exactly as the
            // placement loop below does, or the computed width won't match the placed cells.
            for (column = 0, row = 0, count = 0; count < Controls.Count; count++) {
                // A break in a partly filled column first moves to a new column, and setting row
                // to rows then forces a fresh column after it. With 2 rows and a, b, c, break, d:
                // a and b fill column 0, c starts column 1, the break takes column 2, and d lands
                // in column 3.
                if (IsRowBreak(Controls[count]) && row != 0) {
                    row = 0;
                    column++;
                }
                if (IsRowBreak(Controls[count])) row = rows;
                row++;
                if (row >= rows) {
                    row = 0;
                    column++;
                }
            }
            // A partly filled last column still counts, so that example gives 4 columns.
            if (row > 0) column++;
            float contentWidth = (cellSize.x + padding.x) * column + padding.x;
            Vector2 offset;
            offset = Vector2.zero;
            if (contentWidth <= areaSize.x) {
                offset.x = (areaSize.x - contentWidth) / 2;
            } else {
                area.width = (int)contentWidth;
            }
            // Placement repeats the same stepping and passes breakSize for break cells.
            for (column = 0, row = 0, index = 0; index < Controls.Count; index++) {
                if (IsRowBreak(Controls[index]) && row != 0) {
                    row = 0;
                    column++;
                }
                PlaceCell(Controls[index].UIObject, scrollView, offset, padding, IsRowBreak(Controls[index]) ? breakSize : cellSize, row, column);
                if (IsRowBreak(Controls[index])) {
                    row = rows;
                    (Controls[index] as RowBreakControl).__nde5270e14ff04bda79d9d56d();
                }
                row++;
                if (row >= rows) {
                    row = 0;
                    column++;
                }
            }
        }
    }
    /// <summary>
    /// Used for LayoutMode.Horizontal. Columns are fixed by the width and the content grows
    /// downward.
    /// </summary>
    private void LayoutFixedColumns(UIWidget area, UIScrollView scrollView) {
        int columns, index, column, rows, row;
        Vector2 areaSize = new Vector2(area.width, area.height);
        Vector2 cellSize, padding;
        cellSize = CellSize;
        padding = CellPadding;
        {
            // Width 1000 gives (int)(970 / 458) = 2 columns. Without FixedCellSpacing the x
            // padding becomes (1000 - 856) / 3 = 48.
            columns = Math.Max(1, (int)((areaSize.x - CellPadding.x) / (CellPadding.x + CellSize.x)));
            if (FixedCellSpacing) {
                cellSize.x = (areaSize.x - CellPadding.x) / columns - CellPadding.x;
            } else {
                padding.x = (areaSize.x - CellSize.x * columns) / (columns + 1);
            }
            rows = (Controls.Count + (columns - 1)) / columns;
            float contentHeight;
            contentHeight = (cellSize.y + padding.y) * rows + padding.y;
            // The area never shrinks below the view height.
            area.height = (int)Math.Max(areaSize.y, contentHeight);
            Vector2 offset;
            offset = Vector2.zero;
            // A single row is centred using the real control count: one cell with padding 48 gives
            // a row width of 524 and offset.x 238. With no controls, rows is 0 and nothing is
            // placed.
            if (rows == 1) {
                float rowWidth = (cellSize.x + padding.x) * Controls.Count + padding.x;
                offset.x = (areaSize.x - rowWidth) / 2;
            }
            for (index = 0, row = 0; row < rows; row++) {
                for (column = 0; column < columns; column++) {
                    if (index < Controls.Count) PlaceCell(Controls[index].UIObject, scrollView, offset, padding, cellSize, row, column);
                    index++;
                }
            }
        }
    }
    void PlaceCell(GameObject cell, UIScrollView scrollView, Vector2 offset, Vector2 padding, Vector2 size, int row, int column) {
        // x and y mark the cell's centre. Column 1 with padding 30 and width 428 gives x =
        // offset.x + 30 + 214 + 458 = offset.x + 702, and y goes negative down the rows.
        float x = offset.x + (padding.x + (size.x / 2) + (padding.x + size.x) * column), y = offset.y - (padding.y + (size.y / 2) + (padding.y + size.y) * row);
        cell.transform.localPosition = new Vector3((int)x, (int)y, 0);
        {
            UIWidget widget = cell.GetComponent<UIWidget>();
            if ((widget != null)) {
                // Size is truncated to int before DimensionHelper.MakeEven. Cells without a
                // UIWidget keep their own size.
                widget.width = DimensionHelper.MakeEven((int)size.x);
                widget.height = DimensionHelper.MakeEven((int)size.y);
            }
        }
        {
            // Cells that carry a UIDragScrollView are pointed at this dialog's scroll view.
            UIDragScrollView dragScroll = cell.GetComponent<UIDragScrollView>();
            if ((dragScroll != null)) {
                dragScroll.scrollView = scrollView;
            }
        }
    }
    void UpdateCurrencyLabels() {
        // The format groups thousands and shows at least one digit: 1234567 becomes 1,234,567 and
        // 0 stays 0.
        DialogObject.GetChild<UILabel>("currency area/gold_button/label").text = PlayerState.Current.MainCity.Gold.ToString("###,###,##0");
        DialogObject.GetChild<UILabel>("currency area/gem_button/label").text = PlayerState.Current.MainCity.Crystal.ToString("###,###,##0");
        DialogObject.GetChild<UILabel>("currency area/mithril_button/label").text = PlayerState.Current.MainCity.Mithril.ToString("###,###,##0");
        DialogObject.GetChild<UILabel>("currency area/currency_button/label").text = PlayerState.Current.Gem.ToString("###,###,##0");
    }
    void OnPlayerPropertyChanged(object sender, PropertyChangedEventArgs e) {
        PropertyNameCollection names = new PropertyNameCollection(e);
        // Refreshes on any change raised by the main city, or when one of these PlayerState names
        // is among the changed names.
        if (sender == PlayerState.Current.MainCity || names.Contains(PropertyLookup<PlayerState>.Name(m => m.MainCity),
        PropertyLookup<PlayerState>.Name(m => m.Currency),
        PropertyLookup<PlayerState>.Name(m => m.PvpTickets),
        PropertyLookup<PlayerState>.Name(m => m.Gem)
        )) {
            UpdateCurrencyLabels();
        }
    }
    /// <inheritdoc/>
    protected override void _DestroyDialog() {
        // Controls is created in _InitializeDialog, so this assumes that method ran.
        foreach (UIControl control in Controls) control.Dispose();
        Controls.Clear();
        // Both handlers are removed even when ShowResourceHeader was false. Removing a handler
        // that was never added does nothing.
        PlayerState.Current.PropertyChanged -= OnPlayerPropertyChanged;
        PlayerState.Current.MainCity.PropertyChanged -= OnPlayerPropertyChanged;
    }
}
/// <summary>
/// A list item showing a value and a localized title.
/// </summary>
public sealed class ItemCountListItem : VirtualizedListItemBase {
    UILabel countLabel;
    UILabel titleLabel;
    /// <summary>
    /// Creates a new list item.
    /// </summary>
    public ItemCountListItem(GameObject template) : base("ClanContainer(Clone)", template) {
        // Both labels are looked up once, under the Container child.
        countLabel = UIObject.GetChild<UILabel>("Container", "UIClanRank");
        titleLabel = UIObject.GetChild<UILabel>("Container", "UIClanTitle");
    }
    /// <inheritdoc/>
    protected override void _UpdateButton() { }
    /// <inheritdoc/>
    protected override void _UpdateItem() {
        // Data that is not ItemData leaves both labels with their previous text.
        ItemData item = Data as ItemData;
        if (item != null) {
            countLabel.text = item.Count.ToString();
            titleLabel.text = item.TitleKey.Localize();
        }
    }
}
