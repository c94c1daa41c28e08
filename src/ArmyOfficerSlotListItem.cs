using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A row of an officer slot list: the slot's text.
/// </summary>
public sealed class ArmyOfficerSlotListItem : VirtualizedListItemBase
{
    public ArmyOfficerSlotListItem(GameObject parent) : base("List/ArmyOfficerSlotItem", parent)
    {
    }

    protected override void _UpdateItem()
    {
        UIObject.GetChild<UILabel>("Label").text = Data == null ? string.Empty : Data.ToString();
    }

    protected override void _UpdateButton()
    {
    }
}
