using System.IO;

/// <summary>
/// The decompressing half of ZlibStream. The codec's input is queued in a source that
/// System.IO.Compression reads from: ZLibStream where a header is expected (it checks the header
/// and the Adler-32 trailer), DeflateStream on raw deflate data.
/// </summary>
internal sealed class Inflater
{
    private readonly bool expectHeader;
    private ZlibStream codec;
    private readonly MemoryStream source = new MemoryStream();
    private Stream stream;

    public Inflater(bool expectHeader)
    {
        this.expectHeader = expectHeader;
    }

    /// <summary>
    /// windowBits is not used: System.IO.Compression reads any window up to 32K.
    /// </summary>
    public int Initialize(ZlibStream codec, int windowBits)
    {
        this.codec = codec;
        stream = expectHeader
            ? new System.IO.Compression.ZLibStream(source, System.IO.Compression.CompressionMode.Decompress, true)
            : new System.IO.Compression.DeflateStream(source, System.IO.Compression.CompressionMode.Decompress, true);
        return 0;
    }

    /// <summary>
    /// Takes all the codec's input and fills its output as far as the data goes. Returns 0, or -5
    /// (zlib's Z_BUF_ERROR) when no output could be made.
    /// </summary>
    public int Inflate(DataSource flush)
    {
        if (source.Position == source.Length)
            source.SetLength(0);
        long readPosition = source.Position;
        source.Seek(0, SeekOrigin.End);
        source.Write(codec.inputBuffer, codec.inputOffset, codec.inputRemaining);
        source.Position = readPosition;
        codec.inputOffset += codec.inputRemaining;
        codec.totalBytesRead += codec.inputRemaining;
        codec.inputRemaining = 0;

        int total = 0;
        int count;
        while (codec.outputRemaining > 0 && (count = stream.Read(codec.outputBuffer, codec.outputOffset, codec.outputRemaining)) > 0)
        {
            codec.outputOffset += count;
            codec.outputRemaining -= count;
            codec.totalBytesWritten += count;
            total += count;
        }
        return total > 0 ? 0 : -5;
    }

    public int End()
    {
        stream.Dispose();
        return 0;
    }

    /// <summary>
    /// Skips the input up to and past the next 00 00 FF FF that a sync or full flush leaves, and
    /// inflates raw deflate blocks from there. Returns 0, or -3 (Z_DATA_ERROR) when none is found.
    /// </summary>
    public int Sync()
    {
        int matched = 0;
        while (codec.inputRemaining > 0 && matched < 4)
        {
            byte value = codec.inputBuffer[codec.inputOffset++];
            codec.inputRemaining--;
            codec.totalBytesRead++;
            matched = value == (matched < 2 ? 0 : 0xFF) ? matched + 1 : value != 0 ? 0 : 4 - matched;
        }
        if (matched < 4)
            return -3;
        source.SetLength(0);
        stream = new System.IO.Compression.DeflateStream(source, System.IO.Compression.CompressionMode.Decompress, true);
        return 0;
    }

    public int SetDictionary(byte[] dictionary)
    {
        // System.IO.Compression takes no preset dictionary.
        throw new System.NotSupportedException();
    }
}
