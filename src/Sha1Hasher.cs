/*
 * Computes a SHA-1 digest from 32-bit words supplied by the base class. AddWord buffers words
 * until 16 are held and then runs ProcessBlock, which folds them into the five-word state.
 * AddBitLength places the message bit length in the last two words of the final block, and
 * CopyHashTo finishes, writes the 20-byte digest and resets the state for reuse.
 */
using System;

public sealed class Sha1Hasher : HashAlgorithmBase
{
    private const int DigestLength = 20;

    private uint _h0;
    private uint _h1;
    private uint _h2;
    private uint _h3;
    private uint _h4;
    private int _offset;
    private readonly uint[] _words = new uint[80];

    public Sha1Hasher()
    {
        Reset();
    }

    /// <summary>
    /// Copies the running state, so a partial hash can be forked and each copy finished separately.
    /// </summary>
    public Sha1Hasher(Sha1Hasher other)
        : base(other)
    {
        _h0 = other._h0;
        _h1 = other._h1;
        _h2 = other._h2;
        _h3 = other._h3;
        _h4 = other._h4;
        Array.Copy(other._words, 0, _words, 0, other._words.Length);
        _offset = other._offset;
    }

    public override string AlgorithmName
    {
        get { return MessageFactory.LookupString(1648909747); }
    }

    public override int GetDigestSize()
    {
        return DigestLength;
    }

    internal override void AddWord(byte[] input, int offset)
    {
        _words[_offset] = ByteCodec.ReadUInt32(input, offset);
        if (++_offset == 16)
            ProcessBlock();
    }

    internal override void AddBitLength(long bitLength)
    {
        // The length needs words 14 and 15; with 15 words already buffered there is no room, so
        // that block is processed first and the length goes into a cleared block.
        if (_offset > 14)
            ProcessBlock();

        _words[14] = (uint)((ulong)bitLength >> 32);
        _words[15] = (uint)bitLength;
    }

    public override int CopyHashTo(byte[] output, int offset)
    {
        Finish();

        ByteCodec.WriteUInt32(_h0, output, offset);
        ByteCodec.WriteUInt32(_h1, output, offset + 4);
        ByteCodec.WriteUInt32(_h2, output, offset + 8);
        ByteCodec.WriteUInt32(_h3, output, offset + 12);
        ByteCodec.WriteUInt32(_h4, output, offset + 16);

        // Resetting after writing lets the same instance hash a new message.
        Reset();
        return DigestLength;
    }

    public override void Reset()
    {
        base.Reset();

        _h0 = 0x67452301;
        _h1 = 0xEFCDAB89;
        _h2 = 0x98BADCFE;
        _h3 = 0x10325476;
        _h4 = 0xC3D2E1F0;

        _offset = 0;
        Array.Clear(_words, 0, _words.Length);
    }

    private static uint Choose(uint x, uint y, uint z)
    {
        return (x & y) | (~x & z);
    }

    private static uint Parity(uint x, uint y, uint z)
    {
        return x ^ y ^ z;
    }

    private static uint Majority(uint x, uint y, uint z)
    {
        return (x & y) | (x & z) | (y & z);
    }

    /// <summary>
    /// Only called with shifts of 1, 5 and 30.
    /// </summary>
    private static uint RotateLeft(uint value, int shift)
    {
        return (value << shift) | (value >> (32 - shift));
    }

    internal override void ProcessBlock()
    {
        // Expands the 16 input words into 80; words 16 to 79 are rebuilt for every block, so only
        // words 0 to 15 need clearing afterwards.
        for (int i = 16; i < 80; i++)
            _words[i] = RotateLeft(_words[i - 3] ^ _words[i - 8] ^ _words[i - 14] ^ _words[i - 16], 1);

        uint a = _h0;
        uint b = _h1;
        uint c = _h2;
        uint d = _h3;
        uint e = _h4;

        // Eighty steps in four groups of twenty, each group with its own mixing function and
        // constant.
        for (int i = 0; i < 80; i++)
        {
            uint f;
            uint k;
            if (i < 20)
            {
                f = Choose(b, c, d);
                k = 0x5A827999;
            }
            else if (i < 40)
            {
                f = Parity(b, c, d);
                k = 0x6ED9EBA1;
            }
            else if (i < 60)
            {
                f = Majority(b, c, d);
                k = 0x8F1BBCDC;
            }
            else
            {
                f = Parity(b, c, d);
                k = 0xCA62C1D6;
            }

            uint temp = RotateLeft(a, 5) + f + e + k + _words[i];
            e = d;
            d = c;
            c = RotateLeft(b, 30);
            b = a;
            a = temp;
        }

        _h0 += a;
        _h1 += b;
        _h2 += c;
        _h3 += d;
        _h4 += e;

        _offset = 0;
        Array.Clear(_words, 0, 16);
    }
}
