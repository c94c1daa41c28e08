using System.IO;

/// <summary>
/// The work behind CompressionStream and CompressionStream2: a ZlibStream codec between the caller
/// and the base stream. The mode picks deflate or inflate, the first Read or Write fixes the
/// direction, and both directions work in both modes.
/// </summary>
internal sealed class Deflater2
{
    internal enum StreamMode
    {
        Writer,
        Reader,
        Undefined
    }

    internal ZlibStream codec = new ZlibStream();
    internal Stream baseStream;
    internal StreamMode streamMode = StreamMode.Undefined;
    internal DataSource settings = DataSource.None;
    internal PresetDictionary presetDictionary;
    internal int bufferSize = 16384;
    internal byte[] workingBuffer;
    private readonly bool compress;
    private readonly CompressionLevel level;
    private readonly StreamFlavor flavor;
    private readonly bool leaveOpen;

    public Deflater2(Stream baseStream, CompressionMode mode, CompressionLevel level, StreamFlavor flavor, bool leaveOpen)
    {
        this.baseStream = baseStream;
        compress = mode == CompressionMode.Compress;
        this.level = level;
        this.flavor = flavor;
        this.leaveOpen = leaveOpen;
    }

    /// <summary>
    /// The codec starts on the first Read or Write, so the settings made before then apply.
    /// </summary>
    private void Start(StreamMode mode)
    {
        if (streamMode == mode)
            return;
        if (streamMode != StreamMode.Undefined)
            throw new ZlibException("A stream is either read or written.");
        streamMode = mode;
        workingBuffer = new byte[bufferSize];
        codec.inputBuffer = workingBuffer;
        codec.presetDictionary = presetDictionary;
        bool header = flavor == StreamFlavor.Zlib;
        if (compress)
            codec.BeginWithCompressionLevelAndHeader(level, header);
        else
            codec.BeginWithHeader(header);
    }

    private int Run(DataSource flush)
    {
        return compress ? codec.FeedDeflater(flush) : codec.FeedInput(flush);
    }

    public void Write(byte[] buffer, int offset, int count)
    {
        Start(StreamMode.Writer);
        codec.inputBuffer = buffer;
        codec.inputOffset = offset;
        codec.inputRemaining = count;
        Drain(settings);
    }

    /// <summary>
    /// Runs the codec into the working buffer and on to the base stream until it leaves room.
    /// </summary>
    private void Drain(DataSource flush)
    {
        do
        {
            codec.outputBuffer = workingBuffer;
            codec.outputOffset = 0;
            codec.outputRemaining = workingBuffer.Length;
            Run(flush);
            baseStream.Write(workingBuffer, 0, codec.outputOffset);
        }
        while (codec.outputRemaining == 0);
    }

    /// <summary>
    /// Fills count bytes unless the base stream ends first; 0 means the end.
    /// </summary>
    public int Read(byte[] buffer, int offset, int count)
    {
        Start(StreamMode.Reader);
        codec.outputBuffer = buffer;
        codec.outputOffset = offset;
        codec.outputRemaining = count;
        bool ended = false;
        while (true)
        {
            Run(ended ? DataSource.Finish : settings);
            if (codec.outputRemaining == 0 || ended)
                return count - codec.outputRemaining;
            codec.inputOffset = 0;
            codec.inputRemaining = baseStream.Read(workingBuffer, 0, workingBuffer.Length);
            ended = codec.inputRemaining == 0;
        }
    }

    public void Flush()
    {
        if (streamMode == StreamMode.Writer)
            Drain(DataSource.Sync);
        baseStream.Flush();
    }

    public void Close()
    {
        if (streamMode == StreamMode.Writer)
            Drain(DataSource.Finish);
        if (streamMode != StreamMode.Undefined && !compress)
            codec.FinishInflate();
        if (!leaveOpen)
            baseStream.Dispose();
    }

    public static void Compress(string text, Stream compressor)
    {
        Compress(System.Text.Encoding.UTF8.GetBytes(text), compressor);
    }

    public static void Compress(byte[] bytes, Stream compressor)
    {
        using (compressor)
        {
            compressor.Write(bytes, 0, bytes.Length);
        }
    }

    public static string UncompressString(byte[] compressed, Stream decompressor)
    {
        return System.Text.Encoding.UTF8.GetString(UncompressBuffer(compressed, decompressor));
    }

    /// <summary>
    /// Reads decompressor to its end; compressed is the data it was made over.
    /// </summary>
    public static byte[] UncompressBuffer(byte[] compressed, Stream decompressor)
    {
        using (decompressor)
        {
            var output = new MemoryStream();
            decompressor.CopyTo(output);
            return output.ToArray();
        }
    }
}
