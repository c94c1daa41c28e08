/// <summary>
/// The store's offer a receipt was paid for: its product and price.
/// </summary>
public sealed class StoreOfferInfo
{
    [Column("productId")]
    public string ProductId;

    [Column("price")]
    public string Price;
}
