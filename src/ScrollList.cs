using System.Collections.Generic;
using Mineria.Data;
using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A row of tabs under a grid object, one per ListItem; one tab at a time is active, and making a tab
/// active (by a click or SetActive) calls the selection handlers.
/// </summary>
public sealed class ScrollList : DisposableObject
{
    public delegate void SelectionHandler(ScrollList list, ListItem item, bool selected);

    /// <summary>
    /// The object of one tab, named by its item's id.
    /// </summary>
    public sealed class Entry : UIControl
    {
        private ListItem _data;

        public Entry(GameObject parent, ListItem data) : base("ScrollListItem", parent)
        {
            _data = data;
            UIObject.name = data.ItemId;
        }

        public ListItem GetData()
        {
            return _data;
        }
    }

    private readonly GameObject _root;
    private readonly List<Entry> _entries = new List<Entry>();
    private Entry _active;
    private SelectionHandler _onSelect;
    private readonly List<string> _history = new List<string>();
    private System.EventHandler _onLaidOut;

    public ScrollList(GameObject root)
    {
        _root = root;
    }

    public GameObject GetUIObject()
    {
        return _root;
    }

    public void AddItemClickCallback(SelectionHandler handler)
    {
        _onSelect += handler;
    }

    public void SetListItem(string selectedId, ListItem[] items)
    {
        foreach (Entry entry in _entries)
            entry.Dispose();
        _entries.Clear();
        _active = null;
        foreach (ListItem item in items)
        {
            Entry entry = new Entry(_root, item);
            _entries.Add(entry);
            UpdateListItem(item);
            string id = item.ItemId;
            UIEventListener.Get(entry.UIObject).onClick = go => SetActive(id);
        }
        UIGrid grid = _root.GetComponent<UIGrid>();
        if (grid != null)
            grid.Reposition();
        if (_onLaidOut != null)
            _onLaidOut(this, System.EventArgs.Empty);
        if (selectedId != null)
            SetSelected(selectedId);
    }

    public Entry GetListItem(string id)
    {
        return _entries.Find(entry => entry.GetData().ItemId == id);
    }

    public Entry GetActive()
    {
        return _active;
    }

    /// <summary>
    /// Shows the item's title, symbol and badge count again.
    /// </summary>
    public void UpdateListItem(ListItem data)
    {
        Entry entry = GetListItem(data.ItemId);
        if (entry == null)
            return;
        entry.UIObject.GetChild<UILabel>("Title").text = data.Title;
        if (!string.IsNullOrEmpty(data.IconName))
        {
            UISprite icon = entry.UIObject.GetChild<UISprite>(data.IconName);
            icon.spriteName = data.Symbol;
            icon.transform.localPosition = data.Position;
            if (data.SymbolSize != Vector2.zero)
            {
                icon.width = (int)data.SymbolSize.x;
                icon.height = (int)data.SymbolSize.y;
            }
        }
        GameObject badge = entry.UIObject.GetChild("Badge");
        badge.SetActive(data.ItemCount > 0);
        badge.GetChild<UILabel>("Count").text = data.ItemCount.ToString();
    }

    /// <summary>
    /// Marks the tab active without calling the handlers.
    /// </summary>
    public void SetSelected(string id)
    {
        _active = GetListItem(id);
        foreach (Entry entry in _entries)
            entry.UIObject.GetChild("Selected").SetActive(entry == _active);
    }

    /// <summary>
    /// Called each time the tabs are laid out anew.
    /// </summary>
    public void AddLaidOutHandler(System.EventHandler handler)
    {
        _onLaidOut += handler;
    }

    /// <summary>
    /// How many tabs were made active, one after the other, up to the current one (GoBack goes back one).
    /// </summary>
    public int GetHistoryCount()
    {
        return _history.Count;
    }

    public void GoBack()
    {
        _history.RemoveAt(_history.Count - 1);
        string previous = _history[_history.Count - 1];
        _history.RemoveAt(_history.Count - 1);
        SetActive(previous);
    }

    public void SetActive(string id)
    {
        SetSelected(id);
        if (_active != null)
            _history.Add(id);
        if (_active != null && _onSelect != null)
            _onSelect(this, _active.GetData(), true);
    }

    protected override void _DisposeInternal()
    {
        foreach (Entry entry in _entries)
            entry.Dispose();
        _entries.Clear();
    }
}
