/// <summary>
/// IsEnabled always returns false, and the class holds no state.
/// </summary>
public sealed class DisabledFeatures
{
    public static bool IsEnabled() { return false; }
}
