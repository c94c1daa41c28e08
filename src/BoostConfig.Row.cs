/*
 * Describes one item row read from lettered columns. It adds computed views for the localized name
 * and description, three flag bits and a background color. FindById looks a definition up through
 * RewardTable.Current.
 */
using System;
using UnityEngine;

public sealed class ItemDefinition
{
    [Column("A")]
    public int id;

    [Column("B")]
    public string nameKey;

    [Column("C")]
    public string iconName;

    [Column("E")]
    public int tier;

    [Column("F")]
    public int price;

    [Column("G")]
    public int duration;

    [Column("H")]
    public string descriptionKey;

    [Column("I")]
    public int flags;

    [Column("J")]
    public string groupKey;

    [Column("K")]
    public string backgroundColorText;

    [Column("L")]
    public string category;

    public ItemDefinition()
    {
    }

    [Exposed]
    public string Name
    {
        get
        {
            return Localization.Get(this.nameKey);
        }
    }

    [Exposed]
    public string Description
    {
        get
        {
            return Localization.Get(this.descriptionKey);
        }
    }

    [Exposed]
    public bool NoShop
    {
        get
        {
            // Tests bit value 1 of flags, while NoBoost and ShowIfEnabled test 2 and 4, so a flags
            // value of 5 sets NoShop and ShowIfEnabled only.
            return (this.flags & 1) > 0;
        }
    }

    [Exposed]
    public bool NoBoost
    {
        get
        {
            return (this.flags & 2) > 0;
        }
    }

    [Exposed]
    public bool ShowIfEnabled
    {
        get
        {
            return (this.flags & 4) > 0;
        }
    }

    [Exposed]
    public Color32 BackgroundColor
    {
        get
        {
            // Kept when the text is null or empty, or when it does not split into exactly four
            // comma-separated parts.
            Color32 result = new Color32(0, 192, 255, 151);
            if (!string.IsNullOrEmpty(this.backgroundColorText))
            {
                string[] array = this.backgroundColorText.Split(new char[]
                {
                    ','
                });
                if (array != null && array.Length == 4)
                {
                    // The parts are read in the order alpha, red, green, blue, so "128,255,0,0"
                    // gives red 255 with alpha 128. byte.Parse throws on a part that is not a
                    // number or lies outside 0 to 255.
                    result = new Color32(byte.Parse(array[1]), byte.Parse(array[2]), byte.Parse(array[3]), byte.Parse(array[0]));
                }
            }
            return result;
        }
    }

    public static ItemDefinition FindById(int id)
    {
        return RewardTable.Current.GetItem(id);
    }
}
