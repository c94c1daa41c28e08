using Mineria.GUI;
using ServiceHub.Model;
using UnityEngine;

/// <summary>
/// A row of the item list: the item's icon, name and count; a tap offers to use it.
/// </summary>
public sealed class BagItemRow : UIControl, IVirtualizedListItem
{
    private Item item;

    public BagItemRow(GameObject container) : base("List/ItemRow", container)
    {
        UIObject.GetEventListener().onClick = OnClicked;
    }

    public UIWidget Item
    {
        get { return UIObject.GetComponent<UIWidget>(); }
    }

    public object Data
    {
        get { return item; }
        set
        {
            item = value as Item;
            if (item != null)
            {
                ItemDefinition definition = RewardTable.Current == null ? null : ItemDefinition.FindById(item.Type);
                UIObject.GetChild<UISprite>("Icon").spriteName = definition == null ? null : definition.iconName;
                UIObject.GetChild<UILabel>("Name").text = definition == null ? item.Type.ToString() : definition.Name;
                UIObject.GetChild<UILabel>("Amount").text = item.Amount.ToString();
            }
        }
    }

    public int Index { get; set; }

    public int Total { get; set; }

    private void OnClicked(GameObject sender)
    {
        Vector2 center = ScreenInfo.GetSize() / 2f;
        ItemAmountDialog.Show(new Rect(center.x - 100f, center.y - 100f, 200f, 200f), new ItemOffer { Item = item }).AddSelectionListener(Use);
    }

    private static void Use(Item chosen)
    {
        ServiceHub.Model.Item.UseItem(PlayerState.Current, chosen.Type, chosen.Amount);
    }
}
