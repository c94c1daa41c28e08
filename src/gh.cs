using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A light-dismiss popup of items to pick at a place on the screen, a button an item showing its amount;
/// a pick closes it and goes to the handler given to cxe.
/// </summary>
public sealed class gh : UIDialog
{
    public enum gk { Left, ItemList }

    private Callback<ServiceHub.Model.Item> picked;

    public static gh cxe(gk side, ItemOffer[] offers, int layer, Rect rect)
    {
        return CreateDialog<gh>(DialogHelper.GetRootObject(), "Dialog/ItemPicker", offers, layer, rect);
    }

    public void cxe(Callback<ServiceHub.Model.Item> handler)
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
