/// <summary>
/// Pairs an input buffer with a larger output buffer and a ZlibStream that starts at the given
/// level and reads and writes those same arrays. The output buffer gets 10 extra bytes for each
/// whole 32768 input bytes, plus 10 more, so 65536 gives 65566.
/// </summary>
internal sealed class CompressionBuffer
{
    public byte[] inputBuffer;
    public byte[] outputBuffer;
    public int readOffset;
    public int compressionLevel;
    public int writeOffset;
    public int totalIn;
    public int totalOut;
    public ZlibStream encoder;

    public CompressionBuffer(int bufferSize, CompressionLevel level, PresetDictionary dictionary, int levelValue)
    {
        inputBuffer = new byte[bufferSize];
        int outputSize = bufferSize + (bufferSize / 32768 + 1) * 5 * 2;
        outputBuffer = new byte[outputSize];
        encoder = new ZlibStream();
        encoder.BeginWithCompressionLevelAndHeader(level, false);
        encoder.outputBuffer = outputBuffer;
        encoder.inputBuffer = inputBuffer;
        compressionLevel = levelValue;
    }
}
