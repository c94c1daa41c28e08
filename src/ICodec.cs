/// <summary>
/// Configured once with a direction flag and parameters, then transforms bytes from an input buffer
/// into an output buffer at given offsets.
/// </summary>
public interface ICodec
{
    void Configure(bool forEncryption, BinaryBlobBase parameters);
    int Transform(byte[] input, int inputOffset, byte[] output, int outputOffset);
}
