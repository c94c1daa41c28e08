using System;

/// <summary>
/// Buffers input so that the underlying transform only processes whole blocks.
/// </summary>
public sealed class BlockTransformBuffer
{
	internal byte[] Buffer;
	internal int Offset;
	internal IBlockTransform Transform;

	public BlockTransformBuffer(IBlockTransform blocks, int size)
	{
		this.Transform = blocks;

		// The size must be a whole multiple of the value TransformBlock() returns, so that a full
		// buffer always transforms cleanly, e.g. 64 with 16.
		if (size % blocks.TransformBlock() != 0)
		{
			throw new System.ArgumentException("buffer size not multiple of block size");
		}

		this.Buffer = new byte[size];
	}

	/// <summary>
	/// Adds a single byte to the buffer and transforms the buffer once it is full.
	/// </summary>
	/// <returns>the number of bytes written to the output</returns>
	public int TransformBlock(
		byte	input,
		byte[]	output,
		int		outOff)
	{
		int resultLen = 0;
		// Offset returns to zero as soon as the buffer fills, so it stays below Buffer.Length
		// between calls.
		this.Buffer[this.Offset++] = input;
		if (this.Offset == this.Buffer.Length)
		{
			resultLen = this.Transform.TransformFinal(this.Buffer, 0, this.Buffer.Length, output, outOff);
			this.Offset = 0;
		}
		return resultLen;
	}

	/// <summary>
	/// Transforms as many whole blocks as possible and keeps the rest in the buffer.
	/// </summary>
	/// <param name="input">byte[], the array of bytes that contains the input data</param>
	/// <param name="inOff">int, the offset into the byte array where the data starts</param>
	/// <param name="len"></param>
	/// <param name="output"></param>
	/// <param name="outOff"></param>
	/// <returns>the number of bytes written to the output</returns>
	public int TransformBlocks(
		byte[]	input,
		int		inOff,
		int		len,
		byte[]	output,
		int		outOff)
	{
		if (len < 0)
		{
			throw new System.ArgumentException("Can't have a negative input length!");
		}
		int resultLen = 0;
		// Free space left in the buffer; with size 64 and Offset 10, gap is 54.
		int gap = this.Buffer.Length - this.Offset;
		if (len >= gap)
		{
			System.Array.Copy(input, inOff, this.Buffer, this.Offset, gap);
			resultLen += this.Transform.TransformFinal(this.Buffer, 0, this.Buffer.Length, output, outOff);

			this.Offset  = 0;
			len  -= gap;
			inOff += gap;
			outOff += resultLen;

			// Rounds down to whole buffer lengths: with 150 bytes left and size 64, 128 go
			// straight to the transform and 22 are kept.
			int  remainderToProcess = len - (len % this.Buffer.Length);
			resultLen += this.Transform.TransformFinal(input, inOff, remainderToProcess, output, outOff);


			len -= remainderToProcess;
			inOff += remainderToProcess;
		}
		// Here len never exceeds the free space, so the copy stays in bounds.
		if (len != 0)
		{	// put whatever's left over into the buffer.
			System.Array.Copy(input, inOff, this.Buffer, this.Offset, len);
			this.Offset  += len;
		}

		return resultLen;
	}
}
