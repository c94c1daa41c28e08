using System;
using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A row of a standings list: the entry's place and name, and its score when details show; a tap goes to
/// the handler given, if any.
/// </summary>
public sealed class ListEntryControl : ListRow
{
    private ListEntry _data;

    public ListEntryControl(GameObject container, bool showDetails, Action<ListEntry> onSelected) : base("List/RankingItem", container)
    {
        UIObject.GetChild("Score").SetActive(showDetails);
        if (onSelected != null)
            UIEventListener.Get(UIObject).onClick = go => onSelected(_data);
    }

    protected override void Show(object value)
    {
        _data = (ListEntry)value;
        UIObject.name = _data.GroupId;
        UIObject.GetChild<UILabel>("Rank").text = (Index + 1).ToString();
        UIObject.GetChild<UILabel>("Name").text = _data.Name;
        UIObject.GetChild<UILabel>("Score").text = _data.StatsValue.ToString();
    }
}
