/// <summary>
/// Computes an Adler-32 checksum incrementally: Update splits the running value into two 16-bit
/// sums, adds bytes in blocks, reduces both modulo 65521 after each block, then repacks them.
/// </summary>
public sealed class Adler32
{
    public Adler32()
    {
    }

    private static readonly uint Modulus = 65521u;

    /// <summary>
    /// Longest run of bytes whose sums still fit in a uint before the modulo reduction.
    /// </summary>
    private static readonly int MaxBlockLength = 5552;

    public static uint Update(uint adler, byte[] buffer, int offset, int count)
    {
        if (buffer == null)
        {
            return 1u;
        }

        uint low = adler & 0xFFFFu;
        uint high = (adler >> 16) & 0xFFFFu;

        while (count > 0)
        {
            int blockLength = count < MaxBlockLength ? count : MaxBlockLength;
            count -= blockLength;

            while (blockLength > 0)
            {
                low += buffer[offset++];
                high += low;
                blockLength--;
            }

            low %= Modulus;
            high %= Modulus;
        }

        return (high << 16) | low;
    }
}
