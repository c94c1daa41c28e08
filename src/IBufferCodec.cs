/// <summary>
/// Contract that binds to a BufferSink, reports a name, and reads or writes byte buffers.
/// </summary>
public interface IBufferCodec {
    void Bind(BufferSink sink);
    string GetName();
    int Read(byte[] buffer, int offset);
    int Write(byte[] buffer);
}
