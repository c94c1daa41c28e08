using System;
using Mineria.GUI;
using ServiceHub.Model;
using UnityEngine;

/// <summary>
/// A row of an army list: the army's name and unit count; a tap hands the row to the selection callback.
/// </summary>
public sealed class ArmyListItem : ListRow
{
    private Army army;

    public ArmyListItem(GameObject uiObject, Action<ArmyListItem> onSelected) : base("ArmyListItem", uiObject)
    {
        UIObject.GetEventListener().onClick = row => onSelected(this);
    }

    protected override void Show(object value)
    {
        army = value as Army;
        UIObject.GetChild<UILabel>("Label").text = army == null ? string.Empty : army.Name + " " + army.TotalUnitCount;
    }
}
