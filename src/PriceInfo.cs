/// <summary>
/// Maps four price fields to named column keys, and the price stays a string, separate from its
/// formatted display text.
/// </summary>
public sealed class PriceInfo
{
     [Column("productId")]
     public string ProductId;
     [Column("currency")]
     public string Currency;
     [Column("price")]
     public string Price;
     [Column("formattedPrice")]
     public string FormattedPrice;

     public PriceInfo() { }
}
