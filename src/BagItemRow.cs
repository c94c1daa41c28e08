using Mineria.GUI;
using ServiceHub.Model;
using UnityEngine;

/// <summary>
/// A row of the item list: the item's icon, name and count; a tap offers to use it.
/// </summary>
public sealed class BagItemRow : ListRow
{
    private Item item;

    public BagItemRow(GameObject container) : base("List/ItemRow", container)
    {
        UIObject.GetEventListener().onClick = OnClicked;
    }

    /// <summary>
    /// Values that are not an Item leave the row showing what it showed before.
    /// </summary>
    protected override void Show(object value)
    {
        item = value as Item;
        if (item != null)
        {
            // Definitions are looked up only once RewardTable.Current is set. Without one the row
            // shows the raw type number and no icon.
            ItemDefinition definition = RewardTable.Current == null ? null : ItemDefinition.FindById(item.Type);
            UIObject.GetChild<UISprite>("Icon").spriteName = definition == null ? null : definition.iconName;
            UIObject.GetChild<UILabel>("Name").text = definition == null ? item.Type.ToString() : definition.Name;
            UIObject.GetChild<UILabel>("Amount").text = item.Amount.ToString();
        }
    }

    private void OnClicked(GameObject sender)
    {
        // This gives a 200 by 200 box centred on the screen. On a 1280 by 720 screen the centre is
        // (640, 360), so the box starts at (540, 260).
        Vector2 center = ScreenInfo.GetSize() / 2f;
        ItemAmountDialog.Show(new Rect(center.x - 100f, center.y - 100f, 200f, 200f), new ItemOffer { Item = item }).AddSelectionListener(Use);
    }

    /// <summary>
    /// This uses the amount picked in the dialog, which can differ from the count this row shows.
    /// </summary>
    private static void Use(Item chosen)
    {
        ServiceHub.Model.Item.UseItem(PlayerState.Current, chosen.Type, chosen.Amount);
    }
}
