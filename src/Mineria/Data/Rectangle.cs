using System;
using UnityEngine;

namespace Mineria.Data
{
    /// <summary>
    /// A rectangle of whole map cells, half-open: it holds x from X up to but not including X + Width, and y from
    /// Y (Top) up to Y + Height (Bottom).
    /// </summary>
    public class Rectangle
    {
        public long X;
        public long Y;
        public long Width;
        public long Height;

        public Rectangle()
        {
        }

        public Rectangle(long x, long y, long width, long height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public Rectangle(Rectangle other) : this(other.X, other.Y, other.Width, other.Height)
        {
        }

        public long Left { get { return X; } }
        public long Right { get { return X + Width; } }
        public long Top { get { return Y; } }
        public long Bottom { get { return Y + Height; } }
        public long xMin { get { return X; } }
        public long xMax { get { return X + Width; } }
        public long yMin { get { return Y; } }
        public long yMax { get { return Y + Height; } }

        /// <summary>The cell at the middle (whole cells); CenterF is the exact middle.</summary>
        public Point Center
        {
            get { return new Point(X + Width / 2, Y + Height / 2); }
        }

        public PointF CenterF
        {
            get { return new PointF(X + Width / 2f, Y + Height / 2f); }
        }

        public bool Contains(long x, long y)
        {
            return x >= X && x < X + Width && y >= Y && y < Y + Height;
        }

        public bool Contains(Vector2 point)
        {
            return point.x >= X && point.x < X + Width && point.y >= Y && point.y < Y + Height;
        }

        public bool IsOverlapped(Rectangle other)
        {
            return other.X < X + Width && X < other.X + other.Width && other.Y < Y + Height && Y < other.Y + other.Height;
        }

        /// <summary>
        /// True if the segment from (x1, y1) to (x2, y2) passes through the rectangle (Liang-Barsky clipping).
        /// </summary>
        public bool IntersectsLine(float x1, float y1, float x2, float y2)
        {
            float dx = x2 - x1, dy = y2 - y1, enter = 0f, leave = 1f;
            float[] p = { -dx, dx, -dy, dy };
            float[] q = { x1 - X, X + Width - x1, y1 - Y, Y + Height - y1 };
            for (int i = 0; i < 4; i++)
            {
                if (p[i] == 0f)
                {
                    if (q[i] < 0f)
                        return false;
                }
                else if (p[i] < 0f)
                    enter = Math.Max(enter, q[i] / p[i]);
                else
                    leave = Math.Min(leave, q[i] / p[i]);
            }
            return enter <= leave;
        }

        /// <summary>
        /// Scales position and size (for example from sections to cells) and returns this rectangle.
        /// </summary>
        public Rectangle Scale(long scaleX, long scaleY)
        {
            X *= scaleX;
            Y *= scaleY;
            Width *= scaleX;
            Height *= scaleY;
            return this;
        }
    }
}
