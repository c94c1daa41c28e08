using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A light-dismiss popup of items to pick at a place on the screen, a button an item showing its amount;
/// a pick closes it and goes to the handler given to SetPickedHandler.
/// </summary>
public sealed class ItemPickerPopup : UIDialog
{
    public enum Kind { Left, ItemList }

    private Callback<ServiceHub.Model.Item> picked;

    public static ItemPickerPopup Show(Kind side, ItemOffer[] offers, int layer, Rect rect)
    {
        return CreateDialog<ItemPickerPopup>(DialogHelper.GetRootObject(), "Dialog/ItemPicker", offers, layer, rect);
    }

    /// <summary>The player's speed-up items (attribute 17), offered against a timer that ends then.</summary>
    public static ItemPickerPopup Show(Kind kind, int layer, Rect rect, System.DateTime ends)
    {
        System.Collections.Generic.List<ItemOffer> offers = new System.Collections.Generic.List<ItemOffer>();
        foreach (ServiceHub.Model.Item item in PlayerState.Current.GetItemsByType(17))
            offers.Add(new ItemOffer { Item = item, ExpireTime = ends });
        return Show(kind, offers.ToArray(), layer, rect);
    }

    public void SetPickedHandler(Callback<ServiceHub.Model.Item> handler)
    {
        picked = handler;
    }

    private void _InitializeDialog(ItemOffer[] offers, int layer, Rect rect)
    {
        _backgroundMode = BackgroundMode.LightDismiss;
        _lightDismissLayer = layer;
        _fullScreenEffect = FullScreenEffect.Disabled;
        DialogObject.transform.localPosition = new Vector3(rect.x, rect.y, 0f);
        for (int i = 0; i < offers.Length; i++)
        {
            ServiceHub.Model.Item item = offers[i].Item;
            GameObject button = DialogObject.GetChild("Item" + i);
            button.GetChild<UILabel>("Amount").text = item.Amount.ToString();
            UIEventListener.Get(button).onClick = sender =>
            {
                CloseDialog();
                picked?.Invoke(item);
            };
        }
    }
}
