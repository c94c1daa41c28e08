/// <summary>
/// Byte sink that reports its position and writes single bytes or buffer ranges.
/// </summary>
public interface IByteBuffer {
    int GetPosition();
    void Write(byte value);
    void Write(byte[] buffer, int offset, int count);
    int Write(byte[] buffer, int offset);
}
