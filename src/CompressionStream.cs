/*
 * Wraps a base stream in a zlib-format compressing or decompressing Stream, forwarding reads,
 * writes, flushes and closing to an inner Deflater2. The constructors default to level 6 and to
 * leaveStreamOpen false. The stream cannot seek: Length, Seek and SetLength throw, and Position
 * reports the byte count for the current direction. The static helpers compress a string or bytes
 * at level 9 into a memory stream, or decompress a byte array back to a string or bytes.
 */
using System;

public sealed class CompressionStream : System.IO.Stream
{
	//data
	internal Deflater2 Codec;
	/// <summary>
	/// Set once in Dispose; most members check it and throw ObjectDisposedException afterwards.
	/// </summary>
	private bool _isDisposed;

	//constructor
	public CompressionStream(System.IO.Stream baseStream, CompressionMode mode)
		: this(baseStream, mode, CompressionLevel.Level6, false)
	{
	}

	//constructor
	public CompressionStream(System.IO.Stream baseStream, CompressionMode mode, CompressionLevel level)
		: this(baseStream, mode, level, false)
	{
	}

	//constructor
	public CompressionStream(System.IO.Stream baseStream, CompressionMode mode, bool leaveStreamOpen)
		: this(baseStream, mode, CompressionLevel.Level6, leaveStreamOpen)
	{
	}

	//constructor
	public CompressionStream(System.IO.Stream baseStream, CompressionMode mode, CompressionLevel level, bool leaveStreamOpen)
	{
		// The zlib flavor is fixed; callers choose only the mode, the level and whether the base
		// stream stays open.
		Codec = new Deflater2(baseStream, mode, level, StreamFlavor.Zlib, leaveStreamOpen);
	}

	//public
	public DataSource GetSettings()
	{
		return Codec.settings;
	}

	//public
	public void SetSettings(DataSource settings)
	{
		if (_isDisposed)
			throw new System.ObjectDisposedException(MessageFactory.LookupString(1648908427));
		Codec.settings = settings;
	}

	//public
	public int GetBufferSize()
	{
		return Codec.bufferSize;
	}

	//public
	public void SetBufferSize(int value)
	{
		if (_isDisposed)
			throw new System.ObjectDisposedException(MessageFactory.LookupString(1648908427));
		// The buffer size can change only while the codec has no working buffer; once one exists,
		// the size is fixed.
		if (Codec.workingBuffer != null)
			throw new ZlibException(MessageFactory.LookupString(1648906497));
		// Sizes below 1024 are rejected; for example, 512 throws with both 512 and 1024 in the
		// message.
		if (value < 1024)
			throw new ZlibException(string.Format(MessageFactory.LookupString(1648906536), value, 1024));
		Codec.bufferSize = value;
	}
	
	//public
	public long GetBytesRead()
	{
		// Both byte counters come from the inner codec's running totals.
		return Codec.codec.totalBytesRead;
	}
	
	//public
	public long GetBytesWritten()
	{
		return Codec.codec.totalBytesWritten;
	}
	
	//inherited
	protected override void Dispose(bool disposing)
	{
		try
		{
			// Repeated calls are harmless. The codec is closed only when disposing is true, and
			// the finally block runs base.Dispose even if Close throws.
			if (!_isDisposed)
			{
				if (disposing && Codec != null)
				{
					Codec.Close();
				}
				_isDisposed = true;
			}
		}
		finally
		{
			base.Dispose(disposing);
		}
	}

	//inherited
	public override bool CanRead
	{
		get
		{
			if (_isDisposed)
				throw new System.ObjectDisposedException(MessageFactory.LookupString(1648908427));
			// Read and write capability is that of the base stream, not of the compression mode.
			return Codec.baseStream.CanRead;
		}
	}

	//inherited
	public override bool CanSeek
	{
		get
		{
			return false;
		}
	}

	//inherited
	public override bool CanWrite
	{
		get
		{
			if (_isDisposed)
				throw new System.ObjectDisposedException(MessageFactory.LookupString(1648908427));
			return Codec.baseStream.CanWrite;
		}
	}

	//inherited
	public override void Flush()
	{
		if (_isDisposed)
			throw new System.ObjectDisposedException(MessageFactory.LookupString(1648908427));
		Codec.Flush();
	}

	//inherited
	public override long Length
	{
		get { throw new System.NotSupportedException(); }
	}

	//inherited
	public override long Position
	{
		get {
			// Position is the codec's running total for the active direction: bytes written in
			// writer mode, bytes read in reader mode, and 0 in any other mode.
			if (Codec.streamMode == Deflater2.StreamMode.Writer)
			{
				return Codec.codec.totalBytesWritten;
			}
			if (Codec.streamMode == Deflater2.StreamMode.Reader)
			{
				return Codec.codec.totalBytesRead;
			}
			return 0;
		}
		set { throw new System.NotSupportedException(); }
	}

	//inherited
	public override int Read(byte[] buffer, int offset, int count)
	{
		if (_isDisposed)
			throw new System.ObjectDisposedException(MessageFactory.LookupString(1648908427));
		return Codec.Read(buffer, offset, count);
	}

	//inherited
	public override long Seek(long offset, System.IO.SeekOrigin origin)
	{
		throw new System.NotSupportedException();
	}

	//inherited
	public override void SetLength(long value)
	{
		throw new System.NotSupportedException();
	}

	//inherited
	public override void Write(byte[] buffer, int offset, int count)
	{
		if (_isDisposed)
			throw new System.ObjectDisposedException(MessageFactory.LookupString(1648908427));
		Codec.Write(buffer, offset, count);
	}

	//static
	public static byte[] CompressString(string text)
	{
		var msout = new System.IO.MemoryStream();
		try
		{
			System.IO.Stream compressor = new CompressionStream(msout, CompressionMode.Compress, CompressionLevel.Level9);
			Deflater2.Compress(text, compressor);
			// MemoryStream.ToArray still returns the contents after the memory stream has been
			// closed, so the result holds whatever the compressor wrote.
			return msout.ToArray();
		}
		finally
		{
			msout.Dispose();
		}
	}

	//static
	public static byte[] CompressBytes(byte[] bytes)
	{
		var msout = new System.IO.MemoryStream();
		try
		{
			System.IO.Stream compressor = new CompressionStream(msout, CompressionMode.Compress, CompressionLevel.Level9);
			Deflater2.Compress(bytes, compressor);
			return msout.ToArray();
		}
		finally
		{
			msout.Dispose();
		}
	}

	//static
	public static string DecompressToString(byte[] bytes)
	{
		var msin = new System.IO.MemoryStream(bytes);
		try
		{
			System.IO.Stream decompressor = new CompressionStream(msin, CompressionMode.Decompress);
			// The source bytes and the wrapping decompressor are both passed to Deflater2; the
			// memory stream is disposed in finally on success or failure.
			return Deflater2.UncompressString(bytes, decompressor);
		}
		finally
		{
			msin.Dispose();
		}
	}

	//static
	public static byte[] DecompressBytes(byte[] bytes)
	{
		var msin = new System.IO.MemoryStream(bytes);
		try
		{
			System.IO.Stream decompressor = new CompressionStream(msin, CompressionMode.Decompress);
			return Deflater2.UncompressBuffer(bytes, decompressor);
		}
		finally
		{
			msin.Dispose();
		}
	}
}
