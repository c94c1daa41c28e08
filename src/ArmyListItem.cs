using System;
using Mineria.GUI;
using ServiceHub.Model;
using UnityEngine;

/// <summary>
/// A row of an army list: the army's name and unit count; a tap hands the row to the selection callback.
/// </summary>
public sealed class ArmyListItem : UIControl, IVirtualizedListItem2
{
    private Army army;

    public ArmyListItem(GameObject uiObject, Action<ArmyListItem> onSelected) : base("ArmyListItem", uiObject)
    {
        UIObject.GetEventListener().onClick = row => onSelected(this);
    }

    public UIWidget Item
    {
        get { return UIObject.GetComponent<UIWidget>(); }
    }

    public object Data
    {
        get { return army; }
        set
        {
            army = value as Army;
            UIObject.GetChild<UILabel>("Label").text = army == null ? string.Empty : army.Name + " " + army.TotalUnitCount;
        }
    }
}
