public sealed class ReadOnlyByteSegment : BinaryBlobBase {
    readonly byte[] data;
    
    public ReadOnlyByteSegment(byte[] bytes)
    {
        if (bytes == null)
        {
            throw new System.ArgumentNullException(MessageFactory.LookupString(1648910213));
        }

        // Cloning means later writes to the caller's array never reach this segment.
        data = (byte[])bytes.Clone();
    }

    public ReadOnlyByteSegment(byte[] bytes, int offset, int count)
    {
        if (bytes == null)
        {
            throw new System.ArgumentNullException(MessageFactory.LookupString(1648910222));
        }

        // An offset equal to Length is accepted and gives an empty segment when count is zero.
        if (offset < 0 || offset > bytes.Length)
        {
            throw new System.ArgumentOutOfRangeException(MessageFactory.LookupString(1648910267));
        }

        if (count < 0
            || offset + count > bytes.Length)
        {
            throw new System.ArgumentOutOfRangeException(MessageFactory.LookupString(1648910244));
        }

        // With a 10-byte source, offset 4 and count 3, bytes 4 to 6 are copied.
        data = new byte[count];
        System.Array.Copy(bytes, offset, data, 0, count);
    }

    public byte[] GetBytes()
    {
        // A fresh copy is returned each call so callers cannot change the stored bytes.
        return (byte[])data.Clone();
    }
}
