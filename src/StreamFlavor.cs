/// <summary>
/// Zlib frames the deflate data with a header and an Adler-32 trailer; Deflate leaves it raw.
/// </summary>
public enum StreamFlavor
{
    Zlib,
    Deflate
}
