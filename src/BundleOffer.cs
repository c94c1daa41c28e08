using System.Collections.Generic;

/// <summary>
/// The world's continents, from the session reply, kept in Current; its other members come with the jobs
/// that use them.
/// </summary>
public sealed class BundleOffer
{
    public static BundleOffer Current;

    /// <summary>The version of this table, sent back when asking for newer data.</summary>
    [Column("A")]
    public string Version;

    [Column("B")]
    public Continent[] Continents;

    /// <summary>The continent a client without a player goes to.</summary>
    public Continent Default;

    private Dictionary<string, Continent> byCode;

    /// <summary>
    /// Indexes the continents by their code.
    /// </summary>
    public void BuildIndex()
    {
        byCode = new Dictionary<string, Continent>();
        foreach (Continent continent in Continents)
        {
            byCode[continent.Code] = continent;
        }
    }

    /// <summary>
    /// The continent of that code, or null.
    /// </summary>
    public Continent FindByCode(string code)
    {
        if (byCode == null)
        {
            BuildIndex();
        }
        Continent continent;
        return byCode.TryGetValue(code, out continent) ? continent : null;
    }

    /// <summary>The size in cells of the world's grid places, one a continent.</summary>
    [Column("C")]
    public int LoadingSectionWidth = 512;

    [Column("D")]
    public int LoadingSectionHeight = 512;

    /// <summary>The far corner of the default map, the length of a march that cannot reach its target.</summary>
    public int kxw, kxx;

    public Continent GetContinentBy(string code)
    {
        return code == null ? null : FindByCode(code);
    }

    /// <summary>The continent whose cells hold the world position, or null.</summary>
    public Continent GetContinentAt(int x, int y)
    {
        foreach (Continent continent in Continents)
        {
            if (continent.ContinentWidth > 0 && continent.BoundingBox.Contains(x, y))
                return continent;
        }
        return null;
    }

    /// <summary>The continent of that number, or null.</summary>
    public Continent GetContinent(long number)
    {
        foreach (Continent continent in Continents)
        {
            if (continent.Number == number)
                return continent;
        }
        return null;
    }

    /// <summary>How many regions a continent of the default size has across and down.</summary>
    public int DefaultContinentSectionWidth
    {
        get { return (Default ?? Continents[0]).ContinentSectionWidth; }
    }

    public int DefaultContinentSectionHeight
    {
        get { return (Default ?? Continents[0]).ContinentSectionHeight; }
    }

    public Continent FindContinentAt(int x, int y)
    {
        return GetContinentAt(x, y);
    }
}
