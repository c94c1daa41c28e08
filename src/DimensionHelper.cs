/// <summary>
/// Helpers over positions and values; its other members come with the jobs that use them.
/// </summary>
public static class DimensionHelper
{
    /// <summary>
    /// Combines the values' hash codes in order, so the same values always give the same result.
    /// </summary>
    public static int Combine(object[] values)
    {
        int hash = 17;
        foreach (object value in values)
        {
            hash = unchecked(hash * 31 + (value == null ? 0 : value.GetHashCode()));
        }
        return hash;
    }
}
