using Mineria.GUI;
using Mineria.Network;
using ServiceHub.Model;
using UnityEngine;

/// <summary>
/// The costs dialog of an item kind tapped in the shop's list, beside it: one button showing the item's
/// gold price that buys one (ShopRequest: the server spends the gold and adds the item). Every caller
/// opens it from the shop (ViewMode.Shop), for any lord alike.
/// </summary>
public sealed class DialogType : ButtonDialog
{
    public enum ViewMode { Default, Shop }

    private ItemData2 item;

    private void _InitializeDialog(Rect source, ItemData2 item)
    {
        _backgroundMode = BackgroundMode.LightDismiss;
        _fullScreenEffect = FullScreenEffect.Disabled;
        this.item = item;
        SetTitle(item.Name);
        ButtonEntry buy = new ButtonEntry { TextKey = MessageFactory.LookupString(1648921082), Clicked = _Buy };
        buy.Setup = button => button.GetChild<UILabel>("Label").text += " " + item.Price;
        PlaceButtons(source, CreateButtons(DialogObject, new[] { buy }), 16f, 12f, 20f, 6f, ButtonLayout.Default);
    }

    private void _Buy()
    {
        CloseDialog();
        new ShopRequest().Send(new AlphaRecord { Type = item.ItemId }).SetCallback((reply, connection) =>
        {
            if (BaseResponse.SUCCESS(reply))
                PlayerState.Current.RefreshState(0, null);
            else
                MessageBox2.ShowBriefly(reply);
        });
    }

    public static DialogType Open(Rect source, ItemData2 item, LordInfo lord, ViewMode view)
    {
        return CreateDialog<DialogType>(DialogHelper.GetRootObject(), "Dialog/ItemCost", source, item);
    }
}
