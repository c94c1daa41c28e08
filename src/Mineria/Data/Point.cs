namespace Mineria.Data
{
    /// <summary>
    /// A cell position on a grid.
    /// </summary>
    public struct Point
    {
        public long X;
        public long Y;

        public Point(long x, long y)
        {
            X = x;
            Y = y;
        }

        public static explicit operator UnityEngine.Vector2(Point point)
        {
            return new UnityEngine.Vector2(point.X, point.Y);
        }
    }
}
