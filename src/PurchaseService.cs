using System.Collections.Generic;
using Mineria.Network;

/// <summary>
/// The app store's side of the game: the prices it quotes for the store's products.
/// </summary>
public sealed class PurchaseService
{
    private static PurchaseService instance;
    private readonly Dictionary<string, PriceInfo> prices = new Dictionary<string, PriceInfo>();

    public static PurchaseService GetInstance()
    {
        return instance ?? (instance = new PurchaseService());
    }

    /// <summary>
    /// The store's price of a product, asked once; null while the store does not list it.
    /// </summary>
    public PriceInfo GetPriceInfo(string productId)
    {
        PriceInfo price;
        if (!prices.TryGetValue(productId ?? string.Empty, out price))
        {
            string json = AppStore.Store.GetProduct(productId);
            price = json == null ? null : DataSerializer.Deserialize<PriceInfo>(json);
            if (price != null)
                prices[productId] = price;
        }
        return price;
    }

    /// <summary>
    /// Asks the store to buy the product; whether the store took the payment.
    /// </summary>
    public bool Buy(string productId)
    {
        return AppStore.Store.Buy(productId);
    }
}
