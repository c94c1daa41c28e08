using UnityEngine;

namespace Mineria.Data
{
    /// <summary>
    /// A position in map coordinates, convertible to and from the engine's Vector2.
    /// </summary>
    public class PointF
    {
        public float X;
        public float Y;

        public PointF()
        {
        }

        public PointF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static explicit operator Vector2(PointF point)
        {
            return new Vector2(point.X, point.Y);
        }

        public static explicit operator PointF(Vector2 vector)
        {
            return new PointF(vector.x, vector.y);
        }
    }
}
