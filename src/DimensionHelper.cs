/// <summary>
/// Helpers over positions and values; its other members come with the jobs that use them.
/// </summary>
public static class DimensionHelper
{
    public static float Lerp(float from, float to, float t)
    {
        return from + (to - from) * UnityEngine.Mathf.Clamp01(t);
    }

    /// <summary>The direction's angle in degrees, counterclockwise from the x axis.</summary>
    public static float ToAngle(UnityEngine.Vector2 direction)
    {
        return (float)(System.Math.Atan2(direction.y, direction.x) * 180.0 / System.Math.PI);
    }

    /// <summary>
    /// A widget size made even, as NGUI places odd sizes half a pixel off.
    /// </summary>
    public static int MakeEven(int size)
    {
        return size - (size & 1);
    }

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

    /// <summary>The distance between two points.</summary>
    public static double Distance(Mineria.Data.PointF a, Mineria.Data.PointF b)
    {
        return Distance((UnityEngine.Vector2)a, (UnityEngine.Vector2)b);
    }

    /// <summary>The value read off a table of {start, step} rows (ConfigData.InterpolateTable).</summary>
    public static double ddx(long[][] table, long value)
    {
        return ConfigData.InterpolateTable(table, value);
    }

    public static float Distance(UnityEngine.Vector2 a, UnityEngine.Vector2 b)
    {
        return (float)System.Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
    }
}
