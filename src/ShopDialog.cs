using Mineria.GUI;
using UnityEngine;

/// <summary>
/// The gold shop: the app store's products (MatchHistory) that have not expired, a button each with its
/// name, icon and the store's price, above the player's gold and gems; a tap asks the store to buy it,
/// and a product the store leaves unpaid stays unbought.
/// </summary>
public sealed class ShopDialog : ScrollableGridDialog
{
    private const string Prefab = "Dialog/Shop";

    public override IHostedDialogBackAction BackAction
    {
        get { return new SimpleGoBackAction((host, self) => CreateDialog<ShopDialog>(host, Prefab, null), GetType()); }
    }

    protected override void _InitializeBadges(GameObject parent, object model)
    {
        ShowResourceHeader = true;
        foreach (StoreProduct product in MatchHistory.Current.itd)
        {
            if (product.IsExpired)
                continue;
            ShopButton button = new ShopButton(parent);
            button.fbf(product.Name);
            button.fbg(product.IconName);
            button.UIObject.GetChild<UILabel>("Price").text = product.IAPPrice;
            string productId = product.ProductId;
            button.UIObject.GetEventListener().onClick = sender =>
            {
                if (!PurchaseService.GetInstance().Buy(productId))
                    MessageBox2.ShowBriefly(ServerErrorCode.ERROR_PAYMENT_INVALID);
            };
            Controls.Add(button);
        }
    }

    public static ShopDialog Show(IHostingDialog host)
    {
        ShopDialog dialog = CreateDialog<ShopDialog>(host, Prefab, null);
        host.HostDialog(dialog);
        return dialog;
    }
}
