/// <summary>
/// What a padding codec is bound to (IBufferCodec.Bind); the codecs here take nothing from it.
/// </summary>
public class BufferSink
{
}
