/// <summary>
/// Encodes or decodes byte ranges, or encodes text, writing into a Stream and returning ints.
/// </summary>
public interface IStreamCodec {
    int Encode(byte[] buffer, int offset, int count, System.IO.Stream output);
    int Decode(byte[] buffer, int offset, int count, System.IO.Stream output);
    int Encode(string text, System.IO.Stream output);
}
