/*
 * Computes a table-driven CRC-32 over bytes fed through UpdateBlock, UpdateByte, UpdateRepeated or
 * a whole stream. The running register is kept in crc, and its complement is reported as the
 * result. The constructor builds the table once from the polynomial: with reflectBits false it
 * serves the right-shifting update, and with true a bit-reversed table serves the left-shifting
 * one. CombineLength appends a later block's CRC using GF(2) matrix powers, without rereading any
 * data. Only Reset restores the start value, so call it between unrelated checksums.
 */
using System;
using System.IO;

/// <summary>
/// Generates CRC-32 data checksums which can be used to ensure the data has not been corrupted.
/// </summary>
[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch)]
[System.Runtime.InteropServices.Guid("ebc25cf6-9120-4283-b972-0e5520d0000C")]
[System.Runtime.InteropServices.ComVisible(true)]
public sealed class Crc32
{
    #region Instance Fields

    private uint poly;
    private long totalBytesRead;
    private bool bitReflect;
    private uint[] crcTable;

    #endregion Instance Fields

    #region Constructors

    public Crc32() : this(false)
    {
    }

    /// <summary>
    /// 0xedb88320 is the bit-reversed form of the standard CRC-32 polynomial. With reflectBits
    /// false, the 0xFFFFFFFF start and the final complement, this produces the common CRC-32
    /// result.
    /// </summary>
    public Crc32(bool reflectBits) : this(unchecked((int)0xedb88320), reflectBits)
    {
    }

    /// <summary>
    /// The crc data checksum so far.
    /// </summary>
    private uint crc = 0xFFFFFFFF;

    public Crc32(int polynomial, bool reflectBits)
    {
        bitReflect = reflectBits;
        poly = (uint)polynomial;
        InitChecksumTable();
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// Counts only bytes passed through UpdateBlock, including through ComputeHashAndCopy;
    /// UpdateByte and UpdateRepeated leave it unchanged.
    /// </summary>
    public long GetLength()
    {
        return totalBytesRead;
    }

    /// <summary>
    /// Returns the CRC32 data checksum computed so far.
    /// </summary>
    public int GetCrcValue()
    {
        return ~(int)crc;
    }

    public int ComputeHash(Stream stream)
    {
        return ComputeHashAndCopy(stream, null);
    }

    /// <summary>
    /// Reads src in 8192-byte chunks, writes each chunk to copy when one is given, and folds it
    /// into the CRC. totalBytesRead restarts at zero but crc does not, so the result continues from
    /// any earlier state. The final Read returning 0 leads to a zero-length Write on copy.
    /// </summary>
    public int ComputeHashAndCopy(Stream src, Stream copy)
    {
        if (src == null)
            throw new Exception(MessageFactory.LookupString(1648906093));

        var copyBuffer = new byte[8192];
        var bufferSize = 8192;

        totalBytesRead = 0;

        var bytesReadCount = src.Read(copyBuffer, 0, bufferSize);

        if (copy != null)
        {
            copy.Write(copyBuffer, 0, bytesReadCount);
        }

        while (bytesReadCount > 0)
        {
            this.UpdateBlock(copyBuffer, 0, bytesReadCount);
            bytesReadCount = src.Read(copyBuffer, 0, bufferSize);
            if (copy != null)
            {
                copy.Write(copyBuffer, 0, bytesReadCount);
            }
        }

        return ~(int)crc;
    }

    public int StepCrc(int currentCrc, byte b)
    {
        return this.StepCrcCore((uint)currentCrc, b);
    }

    /// <summary>
    /// Performs one right-shift table step on a caller-supplied value and leaves the instance's crc
    /// untouched.
    /// </summary>
    internal int StepCrcCore(uint currentCrc, byte b)
    {
        return (int)(crcTable[(currentCrc ^ b) & 0xFF] ^ currentCrc >> 8);
    }

    /// <summary>
    /// Updates the checksum with the data bytes.
    /// </summary>
    /// <param name="buffer">the buffer which contains the data</param>
    /// <param name="offset">the offset in the buffer where the data starts</param>
    /// <param name="bytesToCaculate">the length of the data</param>
    public void UpdateBlock(byte[] buffer, int offset, int bytesToCaculate)
    {
        if (buffer == null)
        {
            throw new Exception(MessageFactory.LookupString(1648906036));
        }

        for (var i = 0; i < bytesToCaculate; i++)
        {
            var bufferIndex = offset + i;
            byte b = buffer[bufferIndex];

            // Reflected mode indexes the table with the top byte and shifts left; normal mode uses
            // the low byte and shifts right. Each matches how InitChecksumTable laid out the
            // table.
            if (bitReflect)
            {
                uint temp = (crc >> 24) ^ b;
                crc = (crc << 8) ^ crcTable[temp];
            }
            else
            {
                uint temp = (crc & 0xFF) ^ b;
                crc = (crc >> 8) ^ crcTable[temp];
            }
        }

        totalBytesRead += bytesToCaculate;
    }

    /// <summary>
    /// Update CRC data checksum based on a single byte.
    /// </summary>
    /// <param name="value"></param>
    public void UpdateByte(byte value)
    {
        if (bitReflect)
        {
            uint temp = (crc >> 24) ^ value;
            crc = (crc << 8) ^ (crcTable[temp]);
        }
        else
        {
            uint temp = ((crc & 0xFF) ^ value);
            crc = (crc >> 8) ^ (crcTable[temp]);
        }
    }

    /// <summary>
    /// Update CRC data checksum based on a byte repeated count times.
    /// </summary>
    /// <param name="value"></param>
    public void UpdateRepeated(byte value, int count)
    {
        while (count-- > 0)
        {
            if (bitReflect)
            {
                uint temp = (crc >> 24) ^ value;
                crc = (crc << 8) ^ (crcTable[temp]);
            }
            else
            {
                uint temp = ((crc & 0xFF) ^ value);
                crc = (crc >> 8) ^ (crcTable[temp]);
            }
        }
    }

    /// <summary>
    /// Reverses all 32 bits by swapping neighbouring bits, then pairs, then nibbles, then reversing
    /// the byte order. Example: 0x00000001 becomes 0x80000000.
    /// </summary>
    private static uint ReverseBits(uint value)
    {
        var result = value;
        result = ((result & 0x55555555) << 1) | ((result >> 1) & 0x55555555);
        result = ((result & 0x33333333) << 2) | ((result >> 2) & 0x33333333);
        result = ((result & 0x0F0F0F0F) << 4) | ((result >> 4) & 0x0F0F0F0F);
        result = ((result << 24) | ((result & 0xFF00) << 8) | ((result >> 8) & 0xFF00) | (result >> 24));
        return result;
    }

    /// <summary>
    /// The byte starts in the low 8 bits and lands in the top 8 after a 32-bit reversal; shifting
    /// by 24 brings it back down. Example: 0x01 gives 0x80.
    /// </summary>
    private static byte ReverseByte(byte value)
    {
        return (byte)(ReverseBits(value) >> 24);
    }

    /// <summary>
    /// The byte index wraps from 255 to 0, which ends the do-while after exactly 256 entries. Each
    /// entry runs its byte through eight right-shift steps with the polynomial. In reflected mode
    /// both the index and the value are bit-reversed so the table suits the left-shift update.
    /// </summary>
    private void InitChecksumTable()
    {
        crcTable = new uint[256];

        uint crcValue;
        byte index1 = 0;
        do
        {
            crcValue = index1;
            for (byte bit = 8; bit > 0; --bit)
            {
                if ((crcValue & 1U) == 1U)
                    crcValue = crcValue >> 1 ^ poly;
                else
                    crcValue >>= 1;
            }

            if (bitReflect)
                crcTable[ReverseByte(index1)] = ReverseBits(crcValue);
            else
                crcTable[index1] = crcValue;

            index1++;
        } while (index1 != 0);
    }

    /// <summary>
    /// Multiplies a 32x32 bit matrix, stored one column per uint, by vec over GF(2) by XORing the
    /// column for each set bit of vec.
    /// </summary>
    private uint Gf2MatrixTimes(uint[] matrix, uint vec)
    {
        uint sum = 0;
        int idx = 0;
        while (vec != 0)
        {
            if ((vec & 1) == 1)
            {
                sum ^= matrix[idx];
            }

            vec >>= 1;
            idx++;
        }

        return sum;
    }

    /// <summary>
    /// Stores mat times mat in square. The two arrays must be distinct, because square is written
    /// while mat is still being read.
    /// </summary>
    private void Gf2MatrixSquare(uint[] square, uint[] mat)
    {
        for (int n = 0; n < 32; n++)
        {
            square[n] = Gf2MatrixTimes(mat, mat[n]);
        }
    }

    /// <summary>
    /// Combines the checksum so far with the CRC of a following block of the given length.
    /// </summary>
    public void CombineLength(int crcNext, int length)
    {
        uint[] even = new uint[32];
        uint[] odd = new uint[32];

        // A zero-length block leaves the checksum unchanged.
        if (length == 0)
            return;

        // crc1 is the finished CRC so far and crc2 is the finished CRC of the following block.
        uint crc1 = ~crc;
        uint crc2 = (uint)crcNext;

        // odd becomes the operator for one zero bit: column 0 is the polynomial, and column n
        // moves bit n to bit n-1.
        odd[0] = poly;
        uint row = 1;
        for (int n = 1; n < 32; n++)
        {
            odd[n] = row;
            row <<= 1;
        }

        // Two squarings turn the one-bit operator into two-bit (even) and then four-bit (odd)
        // operators, so the loop's first squaring yields one zero byte.
        Gf2MatrixSquare(even, odd);
        Gf2MatrixSquare(odd, even);

        uint len = (uint)length;
        // Each pass squares the operator once more, doubling its run of zeros, and applies it when
        // the matching bit of length is set; length counts bytes. Example: length 3 applies the
        // one-byte operator and then the two-byte one.
        do
        {
            Gf2MatrixSquare(even, odd);
            if ((len & 1) == 1)
                crc1 = Gf2MatrixTimes(even, crc1);

            len >>= 1;
            if (len == 0)
                break;

            Gf2MatrixSquare(odd, even);
            if ((len & 1) == 1)
                crc1 = Gf2MatrixTimes(odd, crc1);

            len >>= 1;
        } while (len != 0);

        // Once crc1 has been advanced over length zero bytes, XORing in crc2 gives the CRC of both
        // blocks joined, which is complemented back into register form.
        crc1 ^= crc2;
        crc = ~crc1;
    }

    /// <summary>
    /// Resets the CRC data checksum.
    /// </summary>
    public void Reset()
    {
        crc = uint.MaxValue;
    }

    #endregion Methods
}
