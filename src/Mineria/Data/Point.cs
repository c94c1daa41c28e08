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
    }
}
