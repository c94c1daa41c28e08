/*
 * Row type for a store product, with columns tagged by letter. It adds derived properties for
 * display: the background color parsed from text, a fallback background sprite, localized texts
 * and a price string. The Flags column is decoded into one boolean per bit. IAPPrice prefers the
 * purchase service's formatted price and otherwise falls back to DisplayPrice and then Price.
 */
using UnityEngine;

public sealed class StoreProduct
{
	[Column("A")]
	public int Index;

	[Column("B")]
	public int SortOrder;

	[Column("C")]
	public string NameKey;

	[Column("D")]
	public string DescriptionKey;

	[Column("E")]
	public string Description2Key;

	[Column("F")]
	public float Price;

	[Column("G")]
	public string DisplayPriceKey;

	[Column("H")]
	public int Quantity;

	[Column("I")]
	public int Duration;

	[Column("J")]
	public string ProductId;

	[Column("K")]
	public string StoreCategory;

	[Column("L")]
	public string StoreSubcategory;

	[Column("M")]
	public int Discount;

	[Column("N")]
	public RewardKind Reward;

	[Column("O")]
	public int Flags;

	[Column("P")]
	public System.DateTime ExpiresAt;

	[Column("Q")]
	public string BackgroundSpriteName;

	[Column("R")]
	public string BackgroundColorText;

	[Column("S")]
	public int Rank;

	[Column("Z")]
	public int Level;

	[Column("AA")]
	public string Description2Text;

	[Column("AB")]
	public string IconName;

	[Column("AC")]
	public string IconPath;

	[Column("AF")]
	public ProductRequirement Requirement;

	[Column("AH")]
	public int Sequence;

	[Column("AI")]
	public string Tag;

	[Column("AG")]
	public int Version;

	public StoreProduct()
	{
	}

	[Exposed]
	public Color32 BackgroundColor
	{
		get
		{
			// Used when the text is empty or does not split into exactly four parts.
			Color32 color = new Color32(0, 192, 255, 151);
			if (!string.IsNullOrEmpty(BackgroundColorText))
			{
				string[] parts = BackgroundColorText.Split(new char[] { ',' });
				if (parts != null && parts.Length == 4)
				{
					// The text is read as alpha,red,green,blue, so "255,10,20,30" gives
					// Color32(10,20,30,255). byte.Parse throws on a part that is not a number or
					// lies outside 0–255.
					color = new Color32(byte.Parse(parts[1]), byte.Parse(parts[2]), byte.Parse(parts[3]), byte.Parse(parts[0]));
				}
			}
			return color;
		}
	}

	[Exposed]
	public string BackgroundSprite
	{
		get
		{
			string result;
			if (string.IsNullOrEmpty(BackgroundSpriteName))
			{
				result = MessageFactory.LookupString(1648925907);
			}
			else
			{
				result = BackgroundSpriteName;
			}
			return result;
		}
	}

	[Exposed]
	public string IAPPrice
	{
		get
		{
			PriceInfo priceInfo = PurchaseService.GetInstance().GetPriceInfo(ProductId);
			// The store's formatted price is skipped when PayPal is enabled, so the localized or
			// raw price is shown instead.
			if (priceInfo != null && !PlayerState.Current.IsPayPalEnabled)
			{
				return priceInfo.FormattedPrice;
			}
			string result;
			if (string.IsNullOrEmpty(DisplayPrice))
			{
				// Price is formatted with a looked-up format string, and this happens only when no
				// DisplayPriceKey is set.
				result = Price.ToString(MessageFactory.LookupString(1648886847));
			}
			else
			{
				result = DisplayPrice;
			}
			return result;
		}
	}

	[Exposed]
	public string Name
	{
		get
		{
			return Localization.Get(NameKey);
		}
	}

	[Exposed]
	public string Description
	{
		get
		{
			string result;
			if (!string.IsNullOrEmpty(DescriptionKey))
			{
				result = Localization.Get(DescriptionKey);
			}
			else
			{
				result = null;
			}
			return result;
		}
	}

	[Exposed]
	public string Description2
	{
		get
		{
			string result;
			if (!string.IsNullOrEmpty(Description2Text))
			{
				// Description2Text is used as a localization key, in the same way DescriptionKey
				// is.
				result = Localization.Get(Description2Text);
			}
			else
			{
				result = null;
			}
			return result;
		}
	}

	[Exposed]
	public string DisplayPrice
	{
		get
		{
			string result;
			if (!string.IsNullOrEmpty(DisplayPriceKey))
			{
				result = Localization.Get(DisplayPriceKey);
			}
			else
			{
				result = null;
			}
			return result;
		}
	}

	[Exposed]
	public bool IsTimeLimit
	{
		get
		{
			// Each flag property tests one bit. For example, Flags = 0x21 makes IsTimeLimit and
			// IsSubscription true and every other flag false.
			return (Flags & 0x1) > 0;
		}
	}

	[Exposed]
	public bool IsNewUserGift
	{
		get
		{
			return (Flags & 0x2) > 0;
		}
	}

	[Exposed]
	public bool IsSignInGift
	{
		get
		{
			return (Flags & 0x4) > 0;
		}
	}

	[Exposed]
	public bool IsSubscription
	{
		get
		{
			return (Flags & 0x20) > 0;
		}
	}

	[Exposed]
	public bool IsDisabled
	{
		get
		{
			return (Flags & 0x40) > 0;
		}
	}

	[Exposed]
	public bool IsCornerDecro
	{
		get
		{
			return (Flags & 0x80) > 0;
		}
	}

	[Exposed]
	public bool IsMsOffer
	{
		get
		{
			return (Flags & 0x100) > 0;
		}
	}

	[Exposed]
	public bool IsFirstTimeBuyer
	{
		get
		{
			return (Flags & 0x200) > 0;
		}
	}

	[Exposed]
	public bool IsBaseline
	{
		get
		{
			return (Flags & 0x400) > 0;
		}
	}

	[Exposed]
	public bool IsExpired
	{
		get
		{
			// Products that are not time-limited never count as expired, whatever ExpiresAt holds.
			return IsTimeLimit && ExpiresAt < ServerClock.UtcNow();
		}
	}
}
