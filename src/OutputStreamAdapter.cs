/// <summary>
/// Subclass of Hash that adds no members beyond an empty constructor.
/// </summary>
public sealed class OutputStreamAdapter : Hash
{
    public OutputStreamAdapter()
    {
    }
}
