/// <summary>
/// Purchase receipt with product and transaction identifiers, base64 receipt text and a quantity
/// that is 1 when not set.
/// </summary>
public sealed class PurchaseReceipt
{
    [Column("productIdentifier")]
    public string ProductIdentifier;

    [Column("transactionIdentifier")]
    public string TransactionIdentifier;

    [Column("base64EncodedTransactionReceipt")]
    public string EncodedReceipt;

    [Column("quantity")]
    public int Quantity = 1;
}
