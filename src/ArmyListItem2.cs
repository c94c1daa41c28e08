/*
 * A row control for a virtualized list that shows one Army: the lord's portrait, a name cut by
 * LimitLengthTo(10), a guild rank icon and a unit count. Assigning Data casts the value to Army
 * and redraws the row at once through Refresh. Clicking the row passes this item to the callback
 * given at construction. Index and Total are stored and returned unchanged.
 */
using Mineria.GUI;
using ServiceHub.Model;
using System;
using System.Diagnostics;
using UnityEngine;

public sealed class ArmyListItem2 : UIControl, IVirtualizedListItem
{
    /// <summary>
    /// Cached on the first read of Item that finds a component, so later reads skip GetComponent.
    /// </summary>
    private UIWidget widget;

    private Army army;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int index;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int total;

    public ArmyListItem2(GameObject container, ItemAction callback) : base("ArmyListItem2", container)
    {
        // The handler ignores its argument and passes this row object, so the callback receives
        // the ArmyListItem2 and can call GetArmy on it.
        UIObject.GetEventListener().onClick = row => callback(this);
    }

    public UIWidget Item
    {
        get
        {
            if (this.widget == null)
            {
                this.widget = UIObject.GetComponent<UIWidget>();
            }
            return this.widget;
        }
    }

    public object Data
    {
        get
        {
            return this.army;
        }
        set
        {
            // Any value that is not an Army becomes null here, and Refresh then draws an empty row
            // with the count hidden.
            this.army = value as Army;
            this.Refresh();
        }
    }

    public int Index
    {
        get
        {
            return this.index;
        }
        set
        {
            this.index = value;
        }
    }

    public int Total
    {
        get
        {
            return this.total;
        }
        set
        {
            this.total = value;
        }
    }

    public Army GetArmy()
    {
        return this.army;
    }

    private void Refresh()
    {
        // Portrait, name and icon are cleared first, so a reused row does not keep the previous
        // army's values when the new data has no lord.
        UIObject.GetComponent<UIPrefabLoader>().Prefab = null;
        UIObject.GetChild<UILabel>(MessageFactory.LookupString(1648912409)).text = string.Empty;
        UIObject.GetChild<UISprite>(MessageFactory.LookupString(1648937302)).spriteName = null;
        // An army without a Lord is drawn the same way as a missing army: the fields stay cleared
        // and the count child is deactivated.
        if (this.army != null && this.army.Lord != null)
        {
            UIObject.GetChild(MessageFactory.LookupString(1648912817)).SetActive(true);
            // Depending on SeesExactCounts for this lord, the exact count is formatted directly or the text
            // comes from FormatRoundedCount.
            if (PlayerState.Current.SeesExactCounts(this.army.Lord))
            {
                UIObject.GetChild<UILabel>(MessageFactory.LookupString(1648912817)).text = string.Format(MessageFactory.LookupString(1648891252), this.army.TotalUnitCount);
            }
            else
            {
                UIObject.GetChild<UILabel>(MessageFactory.LookupString(1648912817)).text = PlayerState.Current.FormatRoundedCount(this.army.TotalUnitCount);
            }
            UIObject.GetComponent<UIPrefabLoader>().Prefab = this.army.Lord.PortraitPrefab;
            UIObject.GetChild<UILabel>(MessageFactory.LookupString(1648912409)).text = this.army.Lord.Name.LimitLengthTo(10);
            if (this.army.Lord.GuildInfo != null)
            {
                UIObject.GetChild<UISprite>(MessageFactory.LookupString(1648937302)).spriteName = this.army.Lord.GuildInfo.GuildRankIcon;
            }
            else
            {
                UIObject.GetChild<UISprite>(MessageFactory.LookupString(1648937302)).spriteName = null;
            }
        }
        else
        {
            UIObject.GetChild(MessageFactory.LookupString(1648912817)).SetActive(false);
        }
    }

    public delegate void ItemAction(ArmyListItem2 p0);
}
