using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A row of an achievement list: the entry's text, its "on" mark and, for a plural entry, its
/// place in the list; a tap hands the row to the press callback.
/// </summary>
public sealed class AchieveListItem : UIControl, IVirtualizedListItem
{
    private object data;
    private bool isPluralOf;

    public AchieveListItem(GameObject container, bool isOn, bool isPluralOf, Callback<AchieveListItem> pressCallback) : base("List/AchieveItem", container)
    {
        this.isPluralOf = isPluralOf;
        UIObject.GetChild("On").SetActive(isOn);
        UIObject.GetEventListener().onClick = go => pressCallback(this);
    }

    public UIWidget Item
    {
        get { return UIObject.GetComponent<UIWidget>(); }
    }

    public object Data
    {
        get { return data; }
        set
        {
            data = value;
            UIObject.GetChild<UILabel>("Label").text = data == null ? string.Empty : data.ToString();
            UIObject.GetChild<UILabel>("Count").text = isPluralOf ? (Index + 1) + "/" + Total : string.Empty;
        }
    }

    public int Index { get; set; }

    public int Total { get; set; }
}
