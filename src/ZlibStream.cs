/*
 * Holds the state for zlib compression or decompression. This state includes caller-set input and
 * output buffers with offsets, remaining counts and running byte totals, plus a Deflater or an
 * Inflater that does the work. A Begin method starts one engine and refuses while the other is
 * set. Inflating then goes through FeedInput or SyncInflate and ends with FinishInflate. Deflating
 * goes through FeedDeflater or FlushDeflater and ends with EndDeflater. ReadBytes and CopyOutput
 * move bytes between the caller's buffers and the deflater, and they advance offsets and totals.
 */
using System;
using System.Runtime.InteropServices;

[ClassInterface(ClassInterfaceType.AutoDispatch), Guid("ebc25cf6-9120-4283-b972-0e5520d0000D"), ComVisible(true)]
public sealed class ZlibStream
{
    public byte[] inputBuffer;
    public int inputOffset;
    public int inputRemaining;
    public long totalBytesRead;
    public byte[] outputBuffer;
    public int outputOffset;
    public int outputRemaining;
    public long totalBytesWritten;
    public string message;
    internal Deflater deflater;
    internal Inflater inflater;
    internal uint checksum;
    public PresetDictionary presetDictionary;
    /// <summary>
    /// The Default level and 15 window bits apply until a Begin overload that takes these values
    /// stores new ones.
    /// </summary>
    public CompressionLevel compressionLevel = CompressionLevel.Default;
    public int windowBits = 15;
    public ZlibStream()
    {
    }

    /// <summary>
    /// Compress starts a deflater with a header, using the current level and window bits.
    /// Decompress starts an inflater with a header. A nonzero status, or any other mode, throws.
    /// </summary>
    public ZlibStream(CompressionMode a)
    {
        if ((int) a == (int) CompressionMode.Compress)
            {
                int b;
                if ((b = this.BeginDeflate()) != 0)
                    {
                        throw new ZlibException(MessageFactory.LookupString(1648907796));
                    }
            }
        else
        {
            if (a == CompressionMode.Decompress)
                {
                    int c;
                    if ((c = this.BeginDefault()) != 0)
                        {
                            throw new ZlibException(MessageFactory.LookupString(1648907835));
                        }
                }
            else
            {
                throw new ZlibException(MessageFactory.LookupString(1648908766));
            }
        }
    }

    /// <summary>
    /// The uint checksum is cast to int, so values from 0x80000000 up come back negative.
    /// </summary>
    public int GetChecksum()
    {
        return ((int) this.checksum);
    }

    public int BeginDefault()
    {
        return this.BeginWithLevel(this.windowBits);
    }

    public int BeginWithHeader(bool a)
    {
        return this.BeginWithLevelAndHeader(this.windowBits, a);
    }

    /// <summary>
    /// Stores the argument as windowBits and starts an inflater that expects a header.
    /// </summary>
    public int BeginWithLevel(int a)
    {
        this.windowBits = a;
        return this.BeginWithLevelAndHeader(a, true);
    }

    /// <summary>
    /// Throws while a deflater is set. An existing inflater is replaced, not ended.
    /// </summary>
    public int BeginWithLevelAndHeader(int a, bool b)
    {
        this.windowBits = a;
        if (this.deflater != null)
            {
                throw new ZlibException(MessageFactory.LookupString(1648908798));
            }

            this.inflater = new Inflater(b);
        int c = this.inflater.Initialize(this, a);
        return c;
    }

    public int FeedInput(DataSource a)
    {
        if (this.inflater == null)
            {
                throw new ZlibException(MessageFactory.LookupString(1648908716));
            }
        return this.inflater.Inflate(a);
    }

    public int FinishInflate()
    {
        if (this.inflater == null)
            {
                throw new ZlibException(MessageFactory.LookupString(1648908716));
            }
        // The inflater is cleared even when End reports an error status, so any later Feed or Sync
        // call throws until a new Begin.
        int a = this.inflater.End();
        this.inflater = null;
        return a;
    }

    public int SyncInflate()
    {
        if (this.inflater == null)
            {
                throw new ZlibException(MessageFactory.LookupString(1648908716));
            }
        int a = this.inflater.Sync();
        return a;
    }

    public int BeginDeflate()
    {
        return this.InitializeDeflater(true);
    }

    public int BeginWithCompressionLevel(CompressionLevel a)
    {
        this.compressionLevel = a;
        return this.InitializeDeflater(true);
    }

    public int BeginWithCompressionLevelAndHeader(CompressionLevel a, bool b)
    {
        this.compressionLevel = a;
        return this.InitializeDeflater(b);
    }

    public int BeginWithLevelAndWindow(CompressionLevel a, int b)
    {
        this.compressionLevel = a;
        this.windowBits = b;
        return this.InitializeDeflater(true);
    }

    public int BeginWithLevelWindowAndHeader(CompressionLevel a, int b, bool c)
    {
        this.compressionLevel = a;
        this.windowBits = b;
        return this.InitializeDeflater(c);
    }

    /// <summary>
    /// Throws while an inflater is set. Otherwise it replaces any deflater and starts it with the
    /// stored level, window bits and preset dictionary.
    /// </summary>
    private int InitializeDeflater(bool a)
    {
        if (this.inflater != null)
            {
                throw new ZlibException(MessageFactory.LookupString(1648908612));
            }
        this.deflater = new Deflater();
        this.deflater.SetWantHeader(a);
        return this.deflater.Initialize(this, this.compressionLevel, this.windowBits, this.presetDictionary);
    }

    public int FeedDeflater(DataSource a)
    {
        if (this.deflater == null)
            {
                throw new ZlibException(MessageFactory.LookupString(1648908594));
            }
        int b = this.deflater.Deflate(a);
        return b;
    }

    public int EndDeflater()
    {
        if (this.deflater == null)
            {
                throw new ZlibException(MessageFactory.LookupString(1648908594));
            }
        // Only drops the deflater reference and reports 0. Later deflate calls throw until a Begin
        // call.
        this.deflater = null;
        return ((int) 0);
    }

    public void FlushDeflater()
    {
        if (this.deflater == null)
            {
                throw new ZlibException(MessageFactory.LookupString(1648908594));
            }
        this.deflater.Flush();
    }

    /// <summary>
    /// Needs a deflater that has already started. It changes the level and dictionary on that
    /// deflater rather than starting one.
    /// </summary>
    public int BeginWithDictionary(CompressionLevel a, PresetDictionary b)
    {
        if (this.deflater == null)
            {
                throw new ZlibException(MessageFactory.LookupString(1648908594));
            }
        return this.deflater.SetParameters(a, b);
    }

    /// <summary>
    /// Sets the dictionary on the active engine, choosing the inflater when both are set. With
    /// neither set, it throws.
    /// </summary>
    public int WriteBytes(byte[] a)
    {
        if (this.inflater != null)
            {
                int b = this.inflater.SetDictionary(a);
                return b;
            }
        if (this.deflater != null)
            {
                int c = this.deflater.SetDictionary(a);
                return c;
            }
        throw new ZlibException(MessageFactory.LookupString(1648908586));
    }

    /// <summary>
    /// Copies min(pendingCount, outputRemaining) bytes of pending output to outputBuffer. With 100
    /// pending and 40 free, 40 are copied and 60 stay pending. A copy that would run past either
    /// buffer throws before anything moves.
    /// </summary>
    internal void CopyOutput()
    {
        int a = this.deflater.pendingCount;
        if (a > this.outputRemaining)
            {
                a = this.outputRemaining;
            }
        if (a == 0)
            {
                return;
            }
        if (this.deflater.pendingBuffer.Length <= this.deflater.nextPending || this.outputBuffer.Length <= this.outputOffset || this.deflater.pendingBuffer.Length < this.deflater.nextPending + a || this.outputBuffer.Length < this.outputOffset + a)
            {
                throw new ZlibException(string.Format(MessageFactory.LookupString(1648908495), ((object) this.deflater.pendingBuffer.Length), ((object) this.deflater.pendingCount)));
            }
        Array.Copy(((Array) this.deflater.pendingBuffer), this.deflater.nextPending, ((Array) this.outputBuffer), this.outputOffset, a);
        this.outputOffset += a;
        this.deflater.nextPending += a;
        this.totalBytesWritten += (long) a;
        this.outputRemaining -= a;
        this.deflater.pendingCount -= a;
        // Once the pending output is drained, its read position returns to the start of the
        // buffer.
        if (this.deflater.pendingCount == 0)
            {
                this.deflater.nextPending = 0;
            }
    }

    /// <summary>
    /// Copies up to c input bytes into a at offset b and returns the count, or 0 when no input
    /// remains. With 10 remaining and c = 4, 4 bytes are copied and 6 stay. It reads deflater, so a
    /// deflater must be set.
    /// </summary>
    internal int ReadBytes(byte[] a, int b, int c)
    {
        int d = this.inputRemaining;
        if (d > c)
            {
                d = c;
            }
        if (d == 0)
            {
                return ((int) 0);
            }
        this.inputRemaining -= d;
        // The running Adler-32 checksum covers the consumed bytes only when the deflater wants a
        // header.
        if (this.deflater.WantsHeader())
            {
                this.checksum = Adler32.Update(this.checksum, this.inputBuffer, this.inputOffset, d);
            }
        Array.Copy(((Array) this.inputBuffer), this.inputOffset, ((Array) a), b, d);
        this.inputOffset += d;
        this.totalBytesRead += (long) d;
        return ((int) d);
    }
}
