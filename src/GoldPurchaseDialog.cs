using System;
using Mineria.GUI;

/// <summary>
/// The prompt shown when resources fall short: it names the gems the shortfall costs; the action
/// given to OnConfirm runs once the player holds them, else the gem store's offer is shown.
/// </summary>
public sealed class GoldPurchaseDialog : UIDialog
{
    long gems;
    Action confirmed;

    public static GoldPurchaseDialog Show(long gems)
    {
        return CreateDialog<GoldPurchaseDialog>(DialogHelper.GetRootObject(), "GoldPurchaseDialog", gems);
    }

    public void OnConfirm(Action action)
    {
        confirmed = action;
    }

    void _InitializeDialog(long gems)
    {
        this.gems = gems;
        _fullScreenEffect = FullScreenEffect.Disabled;
        DialogObject.GetChild<UILabel>("Message").text = ServerErrorText.Get(ServerErrorCode.ERROR_NOT_ENOUGH_RESOURCE);
        DialogObject.GetChild<UILabel>("Price").text = gems.ToString();
        UIEventListener.Get(DialogObject.GetChild("Yes")).onClick = go => _OnBuy();
        UIEventListener.Get(DialogObject.GetChild("No")).onClick = go => CloseDialog();
    }

    void _OnBuy()
    {
        CloseDialog();
        if (PlayerState.Current.Gem >= gems)
        {
            if (confirmed != null)
                confirmed();
        }
        else
            MessageBox2.ShowBriefly(ServerErrorCode.ERROR_NOT_ENOUGH_GEM);
    }
}
