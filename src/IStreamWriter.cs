/// <summary>
/// Writes byte arrays, ranges or long values, and has a separate Send for byte arrays.
/// </summary>
public interface IStreamWriter {
    void Write(byte[] data);
    void Write(long value);
    void Send(byte[] data);
    void Write(byte[] data, int offset, int count);
}
