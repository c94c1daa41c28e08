using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A badge of an item kind (or of an item held) in a grid: its icon and name, the count the player holds and, for a shop
/// item, its gold price; a tap goes to the handler given.
/// </summary>
public sealed class uk : atd, IVirtualizedListItem2
{
    public uk(GameObject container, Callback<uk> clicked) : base(container)
    {
        UIObject.GetEventListener().onClick = sender => clicked(this);
    }

    public UIWidget Item
    {
        get { return UIObject.GetComponent<UIWidget>(); }
    }

    public object Data
    {
        get { return pev(); }
        set
        {
            ItemData2 info = value as ItemData2 ?? ((ServiceHub.Model.Item)value).Info;
            jrb(info);
            UIObject.GetChild<UILabel>("Amount").text = PlayerState.Current.omg(info.ItemId).ToString();
            UIObject.GetChild<UILabel>("Price").text = info.IsShopItem ? info.Price.ToString() : string.Empty;
        }
    }

    public ItemData2 pjb()
    {
        return pev();
    }
}
