/*
 * Bytes fed through Update are gathered into a four-byte buffer, and each filled word goes to the
 * subclass's AddWord. Finish then pads the tail and passes the bit length and the final block to
 * the subclass. The subclass owns the actual compression and output.
 */
using System;

/// <summary>
/// A digest over 32-bit words: bytes are gathered into words for AddWord, and Finish appends the
/// 0x80 pad, zeros up to a word boundary and the bit length.
/// </summary>
public abstract class HashAlgorithmBase
{
    private readonly byte[] _word = new byte[4];
    private int _wordOffset;
    private long _byteCount;

    protected HashAlgorithmBase()
    {
    }

    /// <summary>
    /// Copies the partly filled word, its fill offset and the byte count, so the copy continues the
    /// same stream.
    /// </summary>
    protected HashAlgorithmBase(HashAlgorithmBase other)
    {
        Array.Copy(other._word, _word, _word.Length);
        _wordOffset = other._wordOffset;
        _byteCount = other._byteCount;
    }

    public abstract string AlgorithmName { get; }

    public abstract int GetDigestSize();

    public abstract int CopyHashTo(byte[] output, int offset);

    internal abstract void AddWord(byte[] input, int offset);

    internal abstract void AddBitLength(long bitLength);

    internal abstract void ProcessBlock();

    public void Update(byte[] input, int offset, int count)
    {
        for (int i = 0; i < count; i++)
            AddByte(input[offset + i]);
    }

    private void AddByte(byte value)
    {
        _word[_wordOffset++] = value;
        if (_wordOffset == _word.Length)
        {
            AddWord(_word, 0);
            _wordOffset = 0;
        }
        _byteCount++;
    }

    public void Finish()
    {
        // The length is taken before padding so that the pad bytes are not counted; 5 bytes give
        // 40 bits.
        long bitLength = _byteCount << 3;
        AddByte(0x80);
        // With 5 bytes, the 0x80 lands at offset 1, and two zeros fill the word.
        while (_wordOffset != 0)
            AddByte(0);
        AddBitLength(bitLength);
        ProcessBlock();
    }

    public virtual void Reset()
    {
        _byteCount = 0;
        _wordOffset = 0;
        Array.Clear(_word, 0, _word.Length);
    }
}
