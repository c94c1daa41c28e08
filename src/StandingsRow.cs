using System.Collections.Generic;
using Mineria.Data;
using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A row of ActivityListPanel: its title and one entry per guild or player of a standings list; a tap on
/// an entry selects it in the panel.
/// </summary>
public abstract class StandingsRow : DisposableObject
{
    private readonly UIWidget widget;
    private readonly GameObject list;
    private readonly List<IVirtualizedListItem> entries = new List<IVirtualizedListItem>();
    protected readonly ActivityListPanel owner;

    protected StandingsRow(UIWidget widget, string title, string icon, ActivityListPanel owner)
    {
        this.widget = widget;
        this.owner = owner;
        widget.GetChild<UILabel>("Title").text = title;
        widget.GetChild<UISprite>("Icon").spriteName = icon;
        list = widget.GetChild("List");
    }

    public UIWidget GetWidget()
    {
        return widget;
    }

    /// <summary>
    /// A list fills the row again (an empty one hides it); any other object marks the entry that is it
    /// as the selected one.
    /// </summary>
    public void Refresh(object a)
    {
        System.Array values = a as System.Array;
        if (values == null)
        {
            foreach (IVirtualizedListItem entry in entries)
                entry.Item.gameObject.GetChild("Selected").SetActive(entry == a);
            return;
        }
        foreach (IVirtualizedListItem entry in entries)
            entry.Dispose();
        entries.Clear();
        foreach (object value in values)
        {
            IVirtualizedListItem entry = NewEntry(list);
            entry.Index = entries.Count;
            entry.Total = values.Length;
            entry.Data = value;
            entry.Item.transform.localPosition = new Vector3(0f, -60f * entries.Count, 0f);
            entries.Add(entry);
        }
        widget.gameObject.SetActive(values.Length > 0);
    }

    protected abstract IVirtualizedListItem NewEntry(GameObject list);

    protected override void _DisposeInternal()
    {
        foreach (IVirtualizedListItem entry in entries)
            entry.Dispose();
    }
}
