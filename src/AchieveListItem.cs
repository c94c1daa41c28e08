using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A row of an achievement list: the entry's text, its "on" mark and, for a plural entry, its
/// place in the list; a tap hands the row to the press callback.
/// </summary>
public sealed class AchieveListItem : ListRow
{
    private bool isPluralOf;

    public AchieveListItem(GameObject container, bool isOn, bool isPluralOf, Callback<AchieveListItem> pressCallback) : base("List/AchieveItem", container)
    {
        this.isPluralOf = isPluralOf;
        UIObject.GetChild("On").SetActive(isOn);
        UIObject.GetEventListener().onClick = go => pressCallback(this);
    }

    protected override void Show(object value)
    {
        UIObject.GetChild<UILabel>("Label").text = value == null ? string.Empty : value.ToString();
        UIObject.GetChild<UILabel>("Count").text = isPluralOf ? (Index + 1) + "/" + Total : string.Empty;
    }
}
