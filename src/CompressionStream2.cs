/// <summary>
/// A stream for compressing and decompressing data with the Deflate algorithm.
/// </summary>
public sealed class CompressionStream2 : System.IO.Stream
{
	// The deflater that does the work for this stream
	internal Deflater2 Core;

	// Stores the base stream
	internal System.IO.Stream InnerStream;

	// Indicates whether this stream has been disposed
	private bool _disposed;

	// Constructor
	public CompressionStream2(System.IO.Stream baseStream, CompressionMode mode) : this(baseStream, mode, CompressionLevel.Default, false)
	{
	}

	// Constructor
	public CompressionStream2(System.IO.Stream baseStream, CompressionMode mode, CompressionLevel level) : this(baseStream, mode, level, false)
	{
	}

	// Constructor
	public CompressionStream2(System.IO.Stream baseStream, CompressionMode mode, bool leaveOpen) : this(baseStream, mode, CompressionLevel.Default, leaveOpen)
	{
	}

	// Constructor
	public CompressionStream2(System.IO.Stream baseStream, CompressionMode mode, CompressionLevel level, bool leaveOpen)
	{
		// Compression or decompression is set once here, by mode, and cannot change later.
		InnerStream = baseStream;
		Core = new Deflater2(baseStream, mode, level, StreamFlavor.Deflate, leaveOpen);
	}

	// Gets the options used by this stream
	public DataSource GetOptions()
	{
		return Core.settings;
	}

	// Sets the options used by this stream
	public void SetOptions(DataSource value)
	{
		// Option setters refuse a disposed stream; the getters do not check.
		if (_disposed)
		{
			throw new System.ObjectDisposedException("DeflateStream");
		}
		Core.settings = value;
	}

	// Gets the size of the working buffer for this stream
	public int GetBufferSize()
	{
		return Core.bufferSize;
	}

	// Sets the size of the working buffer for this stream
	public void SetBufferSize(int value)
	{
		if (_disposed)
		{
			throw new System.ObjectDisposedException("DeflateStream");
		}
		// A non-null workingBuffer marks that reading or writing has begun; from then on the size is fixed.
		if (Core.workingBuffer != null)
		{
			throw new ZlibException("The working buffer cannot be modified after calling any read/write method on the stream.");
		}
		// 1024 bytes is the smallest allowed buffer size.
		if (value < 1024)
		{
			throw new ZlibException(System.String.Format("The working buffer must not be less than {0} bytes.", value, 1024));
		}
		Core.bufferSize = value;
	}

	// Gets the flush mode used by this stream
	public PresetDictionary GetFlushMode()
	{
		return Core.presetDictionary;
	}

	// Sets the flush mode used by this stream
	public void SetFlushMode(PresetDictionary value)
	{
		if (_disposed)
		{
			throw new System.ObjectDisposedException("DeflateStream");
		}
		Core.presetDictionary = value;
	}

	// Gets the number of bytes read
	public long GetInputBytes()
	{
		return Core.codec.totalBytesRead;
	}

	// Gets the number of bytes written
	public long GetOutputBytes()
	{
		return Core.codec.totalBytesWritten;
	}

	// Releases unmanaged resources
	protected override void Dispose(bool disposing)
	{
		try
		{
			// Repeat calls do nothing. Core is closed only on explicit disposal, not from a
			// finalizer.
			if (!_disposed)
			{
				if (disposing && (Core != null))
				{
					Core.Close();
				}
				_disposed = true;
			}
		}
		finally
		{
			// In finally so the base stream state is released even if Core.Close throws.
			base.Dispose(disposing);
		}
	}

	// Gets a value indicating whether this stream provides read operations
	public override System.Boolean CanRead
	{
		get
		{
			if (_disposed)
			{
				throw new System.ObjectDisposedException("DeflateStream");
			}
			return Core.baseStream.CanRead;
		}
	}

	// Gets a value indicating whether this stream provides positioning information
	public override System.Boolean CanSeek
	{
		get
		{
			// Deflate data can only be processed in order, so Seek, SetLength, Length and setting
			// Position all throw.
			return false;
		}
	}

	// Gets a value indicating whether this stream provides write operations
	public override System.Boolean CanWrite
	{
		get
		{
			if (_disposed)
			{
				throw new System.ObjectDisposedException("DeflateStream");
			}
			return Core.baseStream.CanWrite;
		}
	}

	// Flushes the underlying stream
	public override void Flush()
	{
		if (_disposed)
		{
			throw new System.ObjectDisposedException("DeflateStream");
		}
		Core.Flush();
	}

	// Gets the length of the underlying stream
	public override System.Int64 Length
	{
		get
		{
			throw new System.NotSupportedException();
		}
	}

	// Gets or sets the position of this stream
	public override System.Int64 Position
	{
		get
		{
			// Reports bytes written in writer mode and bytes read in reader mode. It is 0 before
			// either mode is set.
			if (Core.streamMode == Deflater2.StreamMode.Writer)
				return Core.codec.totalBytesWritten;
			if (Core.streamMode == Deflater2.StreamMode.Reader)
				return Core.codec.totalBytesRead;
			return 0;
		}

		set
		{
			throw new System.NotSupportedException();
		}
	}

	// Reads from the underlying deflate stream
	public override System.Int32 Read(System.Byte[] buffer, System.Int32 offset, System.Int32 count)
	{
		if (_disposed)
		{
			throw new System.ObjectDisposedException("DeflateStream");
		}
		return Core.Read(buffer, offset, count);
	}

	// Seeking is not supported
	public override long Seek(long offset, System.IO.SeekOrigin origin)
	{
		throw new System.NotSupportedException();
	}

	// Setting the length is not supported
	public override void SetLength(long value)
	{
		throw new System.NotSupportedException();
	}

	// Writes to the underlying deflate stream
	public override void Write(byte[] buffer, int offset, int count)
	{
		if (_disposed)
		{
			throw new System.ObjectDisposedException("DeflateStream");
		}
		Core.Write(buffer, offset, count);
	}

	// Compresses a <c>String</c>.
	public static byte[] Compress(string s)
	{
		var ms = new System.IO.MemoryStream();

		try
		{
			// BestCompression trades speed for size.
			var compressor = new CompressionStream2(ms, CompressionMode.Compress, CompressionLevel.BestCompression);
			Deflater2.Compress(s, compressor);
			// The array is taken before the MemoryStream is disposed in finally.
			return ms.ToArray();
		}
		finally
		{
			ms.Dispose();
		}
	}

	// Compresses a <c>byte</c> array.
	public static byte[] Compress(byte[] b)
	{
		var ms = new System.IO.MemoryStream();

		try
		{
			var compressor = new CompressionStream2(ms, CompressionMode.Compress, CompressionLevel.BestCompression);
			Deflater2.Compress(b, compressor);
			return ms.ToArray();
		}
		finally
		{
			ms.Dispose();
		}
	}

	// Decompresses a <c>byte</c> array into a <c>String</c>.
	public static string DecompressToString(byte[] b)
	{
		var ms = new System.IO.MemoryStream(b);

		try
		{
			// Uses the default level and closes the inner stream on dispose.
			var compressor = new CompressionStream2(ms, CompressionMode.Decompress);
			return Deflater2.UncompressString(b, compressor);
		}
		finally
		{
			ms.Dispose();
		}
	}

	// Decompresses a <c>byte</c> array.
	public static byte[] Decompress(byte[] b)
	{
		var ms = new System.IO.MemoryStream(b);

		try
		{
			var compressor = new CompressionStream2(ms, CompressionMode.Decompress);
			return Deflater2.UncompressBuffer(b, compressor);
		}
		finally
		{
			ms.Dispose();
		}
	}
}
