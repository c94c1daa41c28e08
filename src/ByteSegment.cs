/*
 * Holds a private copy of a byte range together with the BinaryBlobBase it was given. Callers only
 * receive clones of the bytes, so the stored array is never changed after construction.
 */
using System;

public sealed class ByteSegment : BinaryBlobBase
{
    private readonly BinaryBlobBase _internalKeyEncrypt;
    private readonly byte[] _cartificationBytes;

    public ByteSegment(BinaryBlobBase realKeyEncrypt, byte[] cFormatData)
        : this(realKeyEncrypt, cFormatData, 0, cFormatData.Length)
    {

    }

    /// <summary>
    /// Throws ArgumentNullException when the source or the array is null. Array.Copy throws when
    /// startIndex and Length do not fit inside cFormatData.
    /// </summary>
    public ByteSegment(BinaryBlobBase realKeyEncrypt, byte[] cFormatData, int startIndex, int Length)
    {
        if (realKeyEncrypt == null)
        {
            throw new ArgumentNullException(MessageFactory.LookupString(1648910161));
        }

        if (cFormatData == null)
        {
            throw new ArgumentNullException(MessageFactory.LookupString(1648910170));
        }

        _internalKeyEncrypt = realKeyEncrypt;

        _cartificationBytes = new byte[Length];
        Array.Copy(cFormatData, startIndex, _cartificationBytes, 0, Length);
    }

    /// <summary>
    /// Returns a fresh clone on each call, so edits to the result never reach the stored bytes.
    /// </summary>
    public byte[] GetBufferCopy()
    {
        return (byte[])_cartificationBytes.Clone();
    }

    public BinaryBlobBase GetSource()
    {
        return _internalKeyEncrypt;
    }
}
