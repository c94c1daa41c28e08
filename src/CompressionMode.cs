/// <summary>
/// The direction of a compression step: Compress is 0 and Decompress is 1.
/// </summary>
public enum CompressionMode
{
    Compress,
    Decompress
}
