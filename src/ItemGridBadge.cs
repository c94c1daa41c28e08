using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A badge of an item kind (or of an item held) in a grid: its icon and name, the count the player holds and, for a shop
/// item, its gold price; a tap goes to the handler given.
/// </summary>
public sealed class ItemGridBadge : ItemBadgeBase, IVirtualizedListItem2
{
    private PlayerState player;

    public ItemGridBadge(GameObject container, Callback<ItemGridBadge> clicked) : base(container)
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
            ShowItem(info);
            UIObject.GetChild<UILabel>("Price").text = info.IsShopItem ? info.Price.ToString() : string.Empty;
            if (player == null)
            {
                player = PlayerState.Current;
                player.PropertyChanged += OnPlayerChanged;
            }
            OnPlayerChanged(player, null);
        }
    }

    /// <summary>The count held follows the player's items.</summary>
    private void OnPlayerChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        UIObject.GetChild<UILabel>("Amount").text = player.GetItemCount(pev().ItemId).ToString();
    }

    protected override void _DisposeInternal()
    {
        if (player != null)
            player.PropertyChanged -= OnPlayerChanged;
        base._DisposeInternal();
    }

    public ItemData2 GetItemInfo()
    {
        return pev();
    }
}
