/*
 * Shows four rows in a scrolling panel: two rows of list items and two rows of player badges, each
 * set to the panel width. The constructor builds the rows and lays them out once. It then sends a
 * request, and the reply fills each row with its own list and lays the rows out again. Layout
 * stacks only the active rows downward and puts a footer label beneath them. Selecting an entry
 * refreshes all four rows and passes the entry to the guild or activity callback, chosen by its
 * type.
 */
using Mineria.Data;
using Mineria.Network;
using UnityEngine;

public sealed class ActivityListPanel : DisposableObject
{
    private int width;
    private GameObject root;
    private ItemRow itemRow;
    private ItemRow otherItemRow;
    private BadgeRow playerRow;
    private BadgeRow otherPlayerRow;
    private Callback<ListItemContext> activityCallback;
    private Callback<GuildListItem> guildCallback;
    public ActivityListPanel(GameObject a, int b, Callback<ListItemContext> c, Callback<GuildListItem> d)
    {
        root = a;
        width = b;
        activityCallback = c;
        guildCallback = d;
        UIWidget e = a.GetChild<UIWidget>(MessageFactory.LookupString(1648939792));
        e.width = b;
        // Each row title is a format string filled with two localized parts. The first part is
        // shared by both item rows or by both badge rows. The second part is shared by itemRow and
        // playerRow, or by the two other rows.
        itemRow = new ItemRow(e, TimeFormatter.Format(MessageFactory.LookupString(1648939783), new object[] { Localization.Get(MessageFactory.LookupString(1648896825)), Localization.Get(MessageFactory.LookupString(1648901347)) }), MessageFactory.LookupString(1648900876), this);
        e = a.GetChild<UIWidget>(MessageFactory.LookupString(1648939839));
        e.width = b;
        otherItemRow = new ItemRow(e, TimeFormatter.Format(MessageFactory.LookupString(1648939783), new object[] { Localization.Get(MessageFactory.LookupString(1648896825)), Localization.Get(MessageFactory.LookupString(1648901323)) }), MessageFactory.LookupString(1648915951), this);
        e = a.GetChild<UIWidget>(MessageFactory.LookupString(1648939730));
        e.width = b;
        playerRow = new BadgeRow(e, TimeFormatter.Format(MessageFactory.LookupString(1648939783), new object[] { Localization.Get(MessageFactory.LookupString(1648896768)), Localization.Get(MessageFactory.LookupString(1648901347)) }), MessageFactory.LookupString(1648900876), this);
        e = a.GetChild<UIWidget>(MessageFactory.LookupString(1648939718));
        e.width = b;
        otherPlayerRow = new BadgeRow(e, TimeFormatter.Format(MessageFactory.LookupString(1648939783), new object[] { Localization.Get(MessageFactory.LookupString(1648896768)), Localization.Get(MessageFactory.LookupString(1648901323)) }), MessageFactory.LookupString(1648915951), this);
        // The reply arrives later through OnListsReceived, so the layout below first runs on the
        // rows before they hold any data.
        new RequestSender().Send(new BaseRequest()).SetCallback(OnListsReceived);
        this.LayoutRows();
    }

    public GameObject GetRoot()
    {
        return this.root;
    }

    /// <summary>
    /// Rows are placed top-down from y = -156, and each active row takes its height plus a gap of
    /// 120. For example, an active itemRow that is 200 high sits at -156 and moves the next row to
    /// -476. An inactive row takes no space.
    /// </summary>
    private void LayoutRows()
    {
        int a = -156;
        if (this.itemRow.GetWidget().gameObject.activeSelf)
            {
                this.itemRow.GetWidget().transform.localPosition = new Vector3(0, a, 0f);
                a -= this.itemRow.GetWidget().height + 120;
            }
        if (this.otherItemRow.GetWidget().gameObject.activeSelf)
            {
                this.otherItemRow.GetWidget().transform.localPosition = new Vector3(0, a, 0f);
                a -= this.otherItemRow.GetWidget().height + 120;
            }
        if (this.playerRow.GetWidget().gameObject.activeSelf)
            {
                this.playerRow.GetWidget().transform.localPosition = new Vector3(0, a, 0f);
                a -= this.playerRow.GetWidget().height + 120;
            }
        if (this.otherPlayerRow.GetWidget().gameObject.activeSelf)
            {
                this.otherPlayerRow.GetWidget().transform.localPosition = new Vector3(0, a, 0f);
                a -= this.otherPlayerRow.GetWidget().height + 120;
            }
        // The footer label sits 60 above the running position, is 70 narrower than the panel, and
        // starts 40 in from its left edge. For a width of 800 it is 730 wide at x = -360.
        UILabel b = this.root.GetChild<UILabel>(MessageFactory.LookupString(1648902033));
        b.width = this.width - 70;
        b.transform.localPosition = new Vector3(this.width / -2 + 40, a + 60, 0f);
        DepthSorter.UpdateDepths(this.GetRoot());
        this.ResetScroll();
    }

    /// <summary>
    /// All four rows get the selected object first. Then a GuildListItem goes to the guild callback
    /// and a ListItemContext goes to the activity callback; neither callback is null-checked. Any
    /// other object only refreshes the rows.
    /// </summary>
    public void SetItem(object a)
    {
        this.otherPlayerRow.Refresh(a);
        this.playerRow.Refresh(a);
        this.otherItemRow.Refresh(a);
        this.itemRow.Refresh(a);
        if (a is GuildListItem)
            {
                this.guildCallback(a as GuildListItem);
            }
        else
        {
            if (a is ListItemContext)
                {
                    this.activityCallback(a as ListItemContext);
                }
        }
    }

    /// <summary>
    /// Moves the scroll view back to its start and clamps it inside its content, which changes
    /// whenever rows move or resize.
    /// </summary>
    private void ResetScroll()
    {
        UIScrollView a = this.root.GetComponent<UIScrollView>();
        a.ResetPosition();
        a.RestrictWithinBounds(true);
    }

    protected override void _DisposeInternal()
    {
        PrefabUtils.ReleaseObject<ItemRow>(ref this.otherItemRow);
        PrefabUtils.ReleaseObject<ItemRow>(ref this.itemRow);
        PrefabUtils.ReleaseObject<BadgeRow>(ref this.otherPlayerRow);
        PrefabUtils.ReleaseObject<BadgeRow>(ref this.playerRow);
    }

    private void OnListsReceived(ListsResponse a, PropertyChange b)
    {
        // A failed response, or one that arrives after the panel is disposed, leaves the rows and
        // layout unchanged.
        if (BaseResponse.SUCCESS(a) && !this.IsDisposed)
            {
                this.itemRow.Refresh(a.Items);
                this.otherItemRow.Refresh(a.OtherItems);
                this.playerRow.Refresh(a.Players);
                this.otherPlayerRow.Refresh(a.OtherPlayers);
                this.LayoutRows();
            }
    }
}
