/// <summary>
/// Fills or measures zero padding: Read zeroes the buffer from offset to its end and returns that
/// count, and Write leaves the buffer unchanged.
/// </summary>
public sealed class ZeroPaddingCodec : IBufferCodec {
  public ZeroPaddingCodec() {
  }

  public string GetName() {
    return MessageFactory.LookupString( 1648910319 );
  }

  public void Bind( BufferSink sink ) {
  }

  public int Read( byte[] buffer, int offset ) {
    int count = buffer.Length - offset;
    while ( offset < buffer.Length ) {
      buffer[ offset ] = 0;
      offset++;
    }
    return count;
  }

  public int Write( byte[] buffer ) {
    int length = buffer.Length;
    // For bytes 5, 0, 0, Write returns 2.
    while ( length > 0 && buffer[ length - 1 ] == 0 ) {
      length--;
    }
    return buffer.Length - length;
  }
}
