using System.IO;
using System.Text;
using Xunit;

namespace Game.Tests
{
    public class CompressionTests
    {
        /// <summary>
        /// Rows cycle through 97 numbers, so the text repeats heavily. Each cycle has 10 rows of 6
        /// bytes and 87 rows of 7 bytes, for 34480 ASCII bytes in all.
        /// </summary>
        private static byte[] Sample()
        {
            var text = new StringBuilder();
            for (int i = 0; i < 5000; i++)
                text.Append("row ").Append(i % 97).Append(';');
            return Encoding.UTF8.GetBytes(text.ToString());
        }

        /// <summary>
        /// The output stream is left open so it can be read after the compressor is disposed.
        /// Disposing writes the final block, so ToArray must come after the using block.
        /// </summary>
        private static byte[] Compress(byte[] data)
        {
            var output = new MemoryStream();
            using (var stream = new CompressionStream(output, CompressionMode.Compress, true))
                stream.Write(data, 0, data.Length);
            return output.ToArray();
        }

        /// <summary>
        /// Disposes the given stream once it has been read to the end.
        /// </summary>
        private static byte[] ReadAll(Stream stream)
        {
            var output = new MemoryStream();
            using (stream)
                stream.CopyTo(output);
            return output.ToArray();
        }

        [Fact]
        public void CompressionStreamWritesZlibDataThatBothReadersRestore()
        {
            byte[] data = Sample();
            byte[] compressed = Compress(data);

            // The 34480 bytes must shrink below 8620.
            Assert.True(compressed.Length < data.Length / 4);
            // These are the two-byte zlib header, which the system ZLibStream below needs to read
            // the data.
            Assert.Equal(new byte[] { 0x78, 0x9C }, compressed[..2]);
            Assert.Equal(data, ReadAll(new CompressionStream(new MemoryStream(compressed), CompressionMode.Decompress)));
            Assert.Equal(data, ReadAll(new System.IO.Compression.ZLibStream(new MemoryStream(compressed), System.IO.Compression.CompressionMode.Decompress)));
            Assert.Equal(data, CompressionStream.DecompressBytes(CompressionStream.CompressBytes(data)));
            Assert.Equal("abc", CompressionStream.DecompressToString(CompressionStream.CompressString("abc")));
            // Empty input must still round-trip, giving an empty array rather than a failure.
            Assert.Empty(CompressionStream.DecompressBytes(CompressionStream.CompressBytes(new byte[0])));
        }

        [Fact]
        public void CompressionStreamReadsSystemZlibData()
        {
            byte[] data = Sample();
            var compressed = new MemoryStream();
            using (var zlib = new System.IO.Compression.ZLibStream(compressed, System.IO.Compression.CompressionLevel.Optimal, true))
                zlib.Write(data, 0, data.Length);

            Assert.Equal(data, CompressionStream.DecompressBytes(compressed.ToArray()));
        }

        [Fact]
        public void CompressionStream2RoundTripsRawDeflateWithSystemDeflateStream()
        {
            byte[] data = Sample();
            byte[] compressed = CompressionStream2.Compress(data);

            // CompressionStream2 writes raw deflate with no zlib header, so it is read with
            // DeflateStream and fed DeflateStream output.
            Assert.Equal(data, ReadAll(new System.IO.Compression.DeflateStream(new MemoryStream(compressed), System.IO.Compression.CompressionMode.Decompress)));
            var deflated = new MemoryStream();
            using (var deflate = new System.IO.Compression.DeflateStream(deflated, System.IO.Compression.CompressionLevel.Optimal, true))
                deflate.Write(data, 0, data.Length);
            Assert.Equal(data, CompressionStream2.Decompress(deflated.ToArray()));
        }

        [Fact]
        public void ChecksumsGivePublishedCheckValues()
        {
            byte[] digits = Encoding.ASCII.GetBytes("123456789");
            // Adler-32 starts from 1, not 0; a start of 0 gives a different sum.
            Assert.Equal(0x091E01DEu, Adler32.Update(1, digits, 0, digits.Length));

            var crc = new Crc32();
            crc.UpdateBlock(digits, 0, digits.Length);
            // GetCrcValue returns an int, so the unsigned check value is compared by its bit
            // pattern.
            Assert.Equal(unchecked((int)0xCBF43926), crc.GetCrcValue());
        }

        [Theory]
        [InlineData("abc", "a9993e364706816aba3e25717850c26c9cd0d89d")]
        [InlineData("", "da39a3ee5e6b4b0d3255bfef95601890afd80709")]
        [InlineData("abcdbcdecdefdefgefghfghighijhijkijkljklmklmnlmnomnopnopq", "84983e441c3bd26ebaae4aa1f95129e5e54670f1")]
        public void Sha1HasherGivesPublishedDigests(string input, string expected)
        {
            var hasher = new Sha1Hasher();
            byte[] bytes = Encoding.ASCII.GetBytes(input);
            hasher.Update(bytes, 0, bytes.Length);
            byte[] digest = new byte[hasher.GetDigestSize()];
            hasher.CopyHashTo(digest, 0);

            Assert.Equal(expected, System.Convert.ToHexStringLower(digest));
        }
    }
}
