using System.IO;

/// <summary>
/// The compressing half of ZlibStream. System.IO.Compression does the raw deflate into a sink;
/// this class frames it (the 2-byte header and the Adler-32 of the input that ZlibStream.ReadBytes
/// keeps) and hands the sink's bytes out as pending output.
/// </summary>
internal sealed class Deflater
{
    internal byte[] pendingBuffer;
    internal int pendingCount;
    internal int nextPending;
    private ZlibStream codec;
    private bool wantHeader;
    private readonly MemoryStream sink = new MemoryStream();
    private Stream stream;
    private bool fed;

    public void SetWantHeader(bool want)
    {
        wantHeader = want;
    }

    public bool WantsHeader()
    {
        return wantHeader;
    }

    /// <summary>
    /// windowBits is not used: System.IO.Compression always deflates with the 32K window that the
    /// header declares.
    /// </summary>
    public int Initialize(ZlibStream codec, CompressionLevel level, int windowBits, PresetDictionary strategy)
    {
        this.codec = codec;
        codec.checksum = Adler32.Update(0, null, 0, 0);
        stream = Open(level, strategy);
        if (wantHeader)
        {
            // CMF 0x78 is deflate with a 32K window; FLG carries the level and makes the pair a
            // multiple of 31, e.g. 0x78 0x9C at level 6.
            int flags = (int)level / 3 << 6;
            sink.WriteByte(0x78);
            sink.WriteByte((byte)(flags + 31 - (0x7800 + flags) % 31));
        }
        TakePending();
        return 0;
    }

    private Stream Open(CompressionLevel level, PresetDictionary strategy)
    {
        fed = false;
        var options = new System.IO.Compression.ZLibCompressionOptions { CompressionLevel = (int)level, CompressionStrategy = (System.IO.Compression.ZLibCompressionStrategy)strategy };
        return new System.IO.Compression.DeflateStream(sink, options, true);
    }

    /// <summary>
    /// Takes all the codec's input. Returns 1 once Finish has run and all output is taken, else 0.
    /// </summary>
    public int Deflate(DataSource flush)
    {
        if (stream != null)
        {
            byte[] input = new byte[codec.inputRemaining];
            int count = codec.ReadBytes(input, 0, input.Length);
            if (count > 0)
            {
                stream.Write(input, 0, count);
                fed = true;
            }
            if (flush == DataSource.Finish)
            {
                // The compressor ends its data with a final block only if it was fed; else the
                // empty final block 03 00 is written here.
                stream.Dispose();
                stream = null;
                if (!fed)
                {
                    sink.WriteByte(3);
                    sink.WriteByte(0);
                }
                if (wantHeader)
                {
                    byte[] trailer = new byte[4];
                    ByteCodec.WriteUInt32(codec.checksum, trailer, 0);
                    sink.Write(trailer, 0, 4);
                }
            }
            else if (flush != DataSource.None)
            {
                stream.Flush();
            }
            TakePending();
        }
        codec.CopyOutput();
        // The sink keeps only bytes still pending, from nextPending on.
        if (pendingCount == 0)
            sink.SetLength(0);
        return stream == null && pendingCount == 0 ? 1 : 0;
    }

    private void TakePending()
    {
        pendingBuffer = sink.GetBuffer();
        pendingCount = (int)sink.Length - nextPending;
    }

    public void Flush()
    {
        Deflate(DataSource.Sync);
    }

    /// <summary>
    /// The blocks so far end at a sync point and the rest is deflated by a new compressor with the
    /// new settings; the old one is dropped unclosed, so it writes no final block.
    /// </summary>
    public int SetParameters(CompressionLevel level, PresetDictionary strategy)
    {
        stream.Flush();
        stream = Open(level, strategy);
        TakePending();
        return 0;
    }

    public int SetDictionary(byte[] dictionary)
    {
        // System.IO.Compression takes no preset dictionary.
        throw new System.NotSupportedException();
    }
}
