/// <summary>
/// Serialized pair of a store receipt string and its store offer.
/// </summary>
public sealed class PurchaseReceiptData
{
	//data
	[Column("receipt")]
	public string Receipt;
	[Column("storeOffer")]
	public StoreOfferInfo StoreOffer;

	//constructor
	public PurchaseReceiptData()
	{
	}
}
