/// <summary>
/// One purchase as the app store's receipt lists it.
/// </summary>
public sealed class AppleInAppPurchaseReceipt
{
    [Column("product_id")]
    public string ProductId;

    [Column("transaction_id")]
    public string TransactionId;

    [Column("quantity")]
    public int Quantity;
}
