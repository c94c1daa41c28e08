using System;

/// <summary>
/// A table of the game data, kept in Current: the store's products; its other members come with the jobs
/// that use them.
/// </summary>
public sealed class MatchHistory
{
    public static MatchHistory Current;

    /// <summary>The version of this table, sent back when asking for newer data.</summary>
    public string itc;

    public StoreProduct[] itd;

    /// <summary>Whether some product is on sale: discounted and not expired.</summary>
    public bool IsAnySaleEventActive
    {
        get { return Array.Exists(itd, product => product.Discount > 0 && !product.IsExpired); }
    }

    /// <summary>
    /// Asks the store for the price of each product, then runs done, if given.
    /// </summary>
    public void itl(Action done)
    {
        foreach (StoreProduct product in itd)
        {
            PurchaseService.GetInstance().GetPriceInfo(product.ProductId);
        }
        if (done != null)
        {
            done();
        }
    }
}
