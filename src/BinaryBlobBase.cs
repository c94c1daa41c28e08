/// <summary>
/// The common base of the parameter blobs handed to a codec (ICodec.Configure).
/// </summary>
public abstract class BinaryBlobBase
{
}
