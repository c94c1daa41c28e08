/// <summary>
/// The deflate strategy, by the values of System.IO.Compression.ZLibCompressionStrategy.
/// </summary>
public enum PresetDictionary
{
    Default
}
