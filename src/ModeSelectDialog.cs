/*
 * Hosted dialog whose two tabs swap the control shown in a map panel: one tab shows a
 * ButtonControl and the other a PopupControl. _InitializeDialog builds the tabs and activates the
 * one stored in PlayerPrefs, and each tab click runs that tab's onInvoke. ShowControl releases the
 * previous control, anchors the new one to fill the map panel and updates its depths. A selection
 * in either control opens a dialog placed over the chosen item. Back first steps through the tab
 * history, and only after that lets the host leave this dialog.
 */
using System;
using UnityEngine;
using Mineria.Data;
using Mineria.GUI;


public sealed class ModeSelectDialog : UIDialog, IHostedDialog, IHostedDialogBackAction, IDisposable
{
    /// <summary>
    /// In OnBack, its history count decides whether back stays inside this dialog.
    /// </summary>
    private ScrollList m_tabs;
    private GameObject m_mapPanel;
    /// <summary>
    /// Holds one control at a time: ShowControl releases the previous one before storing the next,
    /// and _DestroyDialog releases the one left.
    /// </summary>
    private UIControl m_currentControl;

    public ModeSelectDialog()
    {
    }

    /// <summary>Handles a request to go back in the calling dialog's internal navigation history.</summary>
    /// <param name="host">The host calling this method.</param>
    public bool OnBack(IHostingDialog host)
    {
        // Returns false after calling GoBack() on the tabs when GetHistoryCount() is above 1. Returns true only
        // otherwise.
        bool result = true;
        if (m_tabs.GetHistoryCount() > 1)
        {
            m_tabs.GoBack();
            result = false;
        }

        return result;
    }

    public void OnRemoved(IHostingDialog host, IHostedDialog removedInstance)
    {
        // With a removedInstance the object is only hidden, and GoBack reactivates it later; with
        // null the dialog is disposed.
        if (removedInstance != null)
        {
            DialogObject.SetActive(false);
        }
        else
        {
            Dispose();
        }
    }

    public UIDialog Dialog { get { return this; } }
    public IHostedDialogBackAction BackAction { get { return this; } }

    public IHostedDialog GoBack(IHostingDialog host, IHostedDialog removedInstance)
    {
        // Reactivates the object that OnRemoved hid and sets the same host title as
        // _InitializeDialog.
        DialogObject.SetActive(true);
        _host.Title = Localization.Get(MessageFactory.LookupString(1648968481));
        return this;
    }

    public Type DialogType { get { return GetType(); } }

    protected void _InitializeDialog()
    {
        _host.Title = Localization.Get(MessageFactory.LookupString(1648968481));

        m_mapPanel = MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648894722));
        m_tabs = new ScrollList(MineriaExtensions.GetChild(DialogObject, new object[] { MessageFactory.LookupString(1648894796), MessageFactory.LookupString(1648938401) }));
        m_tabs.AddItemClickCallback(new ScrollList.SelectionHandler(_TabSelectionChanged));
        m_tabs.AddLaidOutHandler(new EventHandler(_CenterPanel));

        // Each TabOption's onInvoke builds that tab's control; the ItemIds are the keys that
        // SetActive uses below.
        ListItem[] tabs = new ListItem[2];

        TabOption option = new TabOption();
        option.ItemId = MessageFactory.LookupString(1648968405);
        option.Title = Localization.Get(MessageFactory.LookupString(1648968391));
        option.Symbol = MessageFactory.LookupString(1648933614);
        option.Position = new Vector2(58f, 76f);
        option.onInvoke = () => ShowButtonControl();
        tabs[0] = option;

        option = new TabOption();
        option.ItemId = MessageFactory.LookupString(1648968443);
        option.Title = Localization.Get(MessageFactory.LookupString(1648919793));
        option.Symbol = MessageFactory.LookupString(1648919783);
        option.Position = new Vector2(104f, 66f);
        option.onInvoke = () => ShowPopupControl();
        tabs[1] = option;

        // Items are set before SetActive, which looks tabs up by ItemId.
        m_tabs.SetListItem((string)null, tabs);
        UpdateTabPosition();

        // The stored value picks the first tab for 0 (also the default when unset) and the second
        // for 1; any other value activates no tab, so no control is shown.
        switch (PlayerPrefs.GetInt(MessageFactory.LookupString(1648968428), 0))
        {
            case 0: m_tabs.SetActive(MessageFactory.LookupString(1648968405));
                break;

            case 1: m_tabs.SetActive(MessageFactory.LookupString(1648968443));
                break;
        }
    }

    protected override void _DestroyDialog()
    {
        PrefabUtils.ReleaseObject(ref m_tabs);
        // The current control is released along with the tabs.
        PrefabUtils.ReleaseObject(ref m_currentControl);

        base._DestroyDialog();
    }

    private void ShowButtonControl()
    {
        ButtonControl buttonControl = new ButtonControl(m_mapPanel, true);
        buttonControl.AddSelectedHandler(new Callback<ListItemContext>(OnItemSelected));
        ShowControl(buttonControl);
    }

    private void ShowPopupControl()
    {
        PopupControl popupControl = new PopupControl(m_mapPanel, true, false);
        popupControl.AddSelectedHandler(new Callback<GuildListItem>(OnCellSelected));
        ShowControl(popupControl);
    }

    private void ShowControl(UIControl control)
    {
        // Releases the previous control first, so a tab switch leaves only one control in the
        // panel.
        PrefabUtils.ReleaseObject(ref m_currentControl);

        m_currentControl = control;
        // A null control leaves the panel empty after the release above.
        if (m_currentControl != null)
        {
            UIWidget widget = m_currentControl.UIObject.GetComponent<UIWidget>();
            if (widget != null)
            {
                widget.bottomAnchor.target = m_mapPanel.transform;
                widget.leftAnchor.target = m_mapPanel.transform;
                widget.rightAnchor.target = m_mapPanel.transform;
                widget.topAnchor.target = m_mapPanel.transform;

                // Relative 0 for bottom and left and 1 for right and top, with zero offsets,
                // stretch the widget over the map panel.
                widget.bottomAnchor.Set(0f, 0f);
                widget.leftAnchor.Set(0f, 0f);
                widget.rightAnchor.Set(1f, 0f);
                widget.topAnchor.Set(1f, 0f);
            }

            // Depths are set after anchoring: first to the host's panel depth, then sorted across
            // the control's children.
            _host.Dialog.AdjustPanelDepth(m_currentControl.UIObject);
            DepthSorter.UpdateDepths(m_currentControl.UIObject);
        }
    }

    private void UpdateTabPosition()
    {
        // Puts the tabs 58 units below the top of the host's view; a view 900 high gives y 392.
        m_tabs.GetUIObject().transform.localPosition = new Vector3(0f, _host.ViewRect.height / 2f - 58f, 0f);
    }

    private void _TabSelectionChanged(ScrollList tabList, ListItem tab, bool firstTime)
    {
        TabOption option = tab as TabOption;
        // Every tab added in _InitializeDialog is a TabOption, so each click rebuilds that tab's
        // control.
        option.onInvoke();
    }

    public static ModeSelectDialog Create(IHostingDialog host)
    {
        // Registered with the host right after creation, before it is returned to the caller.
        ModeSelectDialog dialog = CreateDialog<ModeSelectDialog>(host, MessageFactory.LookupString(1648968324));
        host.HostDialog(dialog);

        return dialog;
    }

    private void _CenterPanel(object sender, EventArgs eventArgs)
    {
        UIScrollView scrollView = MineriaExtensions.GetChild<UIScrollView>(DialogObject, new object[] { MessageFactory.LookupString(1648894796), MessageFactory.LookupString(1648886767) });

        // Runs after the tabs are laid out, so the scroll view resets and stays inside its bounds.
        scrollView.ResetPosition();
        scrollView.RestrictWithinBounds(true);
    }

    private void OnItemSelected(ListItemContext item)
    {
        // The rectangle is centred on the item's screen point divided by ScreenInfo.GetPixelsPerUnit(). A point
        // of (400, 300) and a 200x100 item give (300, 250, 200, 100).
        Vector3 screenPoint = UICamera.current.GetComponent<Camera>().WorldToScreenPoint(item.UIObject.transform.position) / ScreenInfo.GetPixelsPerUnit();
        CityActionDialog.Show(new Rect(screenPoint.x - item.Item.width / 2, screenPoint.y - item.Item.height / 2, (float)item.Item.width, (float)item.Item.height), item.Data as PlayerState, this);
    }

    private void OnCellSelected(GuildListItem cell)
    {
        Vector3 screenPoint = UICamera.current.GetComponent<Camera>().WorldToScreenPoint(cell.UIObject.transform.position) / ScreenInfo.GetPixelsPerUnit();
        // Uses the same centred rectangle as OnItemSelected, and opens the join dialog with the
        // cell's data as ContinentData.
        GuildJoinDialog.Open(new Rect(screenPoint.x - cell.Item.width / 2, screenPoint.y - cell.Item.height / 2, (float)cell.Item.width, (float)cell.Item.height), cell.Data as ContinentData, this);
    }

    private sealed class TabOption : ListItem
    {
        public Action onInvoke;

        public TabOption()
        {
        }
    }
}
