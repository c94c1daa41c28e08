using UnityEngine;

namespace Mineria.Data
{
    public struct Fix64Point
    {
        public Fix64 X;
        public Fix64 Y;

        public Fix64Point(Fix64 x, Fix64 y)
        {
            X = x;
            Y = y;
        }

        public Fix64Point(double x, double y) : this((Fix64)x, (Fix64)y)
        {
        }

        public static Fix64 Distance(Fix64Point a, Fix64Point b)
        {
            // The sum of squares saturates at MaxValue instead of wrapping.
            Fix64 dx = a.X - b.X, dy = a.Y - b.Y;
            return Fix64.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// A float keeps 24 significant bits, so large or fine coordinates lose precision.
        /// </summary>
        public static explicit operator Vector2(Fix64Point point)
        {
            return new Vector2((float)point.X, (float)point.Y);
        }

        /// <summary>
        /// The point at fraction t of the way from a to b.
        /// </summary>
        public static Fix64Point Lerp(Fix64Point a, Fix64Point b, Fix64 t)
        {
            return new Fix64Point(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t);
        }
    }
}
