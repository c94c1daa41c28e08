/// <summary>
/// The zlib levels 0 to 9 by value; the value is handed to System.IO.Compression as it is.
/// </summary>
public enum CompressionLevel
{
    Default = 6,
    Level6 = 6,
    Level9 = 9,
    BestCompression = 9
}
