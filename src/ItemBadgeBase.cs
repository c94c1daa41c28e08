using Mineria.GUI;
using ServiceHub.Model;
using UnityEngine;

/// <summary>
/// A badge of an item: its icon, name and the count held.
/// </summary>
public class ItemBadgeBase : UIControl
{
    private ItemData2 info;

    public ItemBadgeBase(GameObject container) : base("Badge/Item", container)
    {
    }

    /// <summary>
    /// Returns the info from the last ShowItem call, or null before the first.
    /// </summary>
    public ItemData2 pev()
    {
        return info;
    }

    /// <summary>
    /// This does not touch Amount, so the count shown earlier stays on screen.
    /// </summary>
    public void ShowItem(ItemData2 item)
    {
        info = item;
        UIObject.GetChild<UISprite>("Icon").spriteName = item.IconName;
        fbf(item.NameInPackage);
    }

    public void ShowItem(Item item)
    {
        // The icon and name are set first, then the held count.
        ShowItem(item.Info);
        UIObject.GetChild<UILabel>("Amount").text = item.Amount.ToString();
    }

    public void fbf(string name)
    {
        UIObject.GetChild<UILabel>("Name").text = name;
    }
}
