/// <summary>
/// Byte order of numbers read from data files, which are stored big-endian.
/// </summary>
public static class ByteOrder
{
    /// <summary>The big-endian number read as this machine's int.</summary>
    public static int FromBigEndian(int value)
    {
        return System.BitConverter.IsLittleEndian ? System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(value) : value;
    }
}
