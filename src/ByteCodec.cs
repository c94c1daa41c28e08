using System;
using System.Buffers.Binary;

/// <summary>
/// Big-endian 32-bit words, as SHA-1 and the zlib trailer store them.
/// </summary>
internal static class ByteCodec
{
    public static uint ReadUInt32(byte[] buffer, int offset)
    {
        return BinaryPrimitives.ReadUInt32BigEndian(buffer.AsSpan(offset));
    }

    public static void WriteUInt32(uint value, byte[] buffer, int offset)
    {
        BinaryPrimitives.WriteUInt32BigEndian(buffer.AsSpan(offset), value);
    }
}
