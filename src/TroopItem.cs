using Mineria.GUI;
using ServiceHub.Model;
using UnityEngine;

/// <summary>
/// A troop of an army shown as a square card in a scroll row: the troop kind's name and the amount.
/// </summary>
public sealed class TroopItem : UIControl
{
    private readonly Troop troop;

    public TroopItem(Troop troop, GameObject parent, IGridSource source) : base("Card/TroopItem", parent)
    {
        this.troop = troop;
        GridCell kind = source.GetCell(troop.Type, troop.Level);
        UIObject.GetChild<UILabel>("Name").text = kind == null ? string.Empty : kind.Name;
        UIObject.GetChild<UILabel>("Amount").text = troop.Amount.ToString();
    }

    public Troop GetTroop()
    {
        return troop;
    }

    public void SetHighlighted(bool highlighted)
    {
        UIObject.GetChild("Highlight").SetActive(highlighted);
    }

    public void SetWidth(int width)
    {
        UIObject.GetComponent<UIWidget>().width = width;
    }

    public void SetHeight(int height)
    {
        UIObject.GetComponent<UIWidget>().height = height;
    }
}
