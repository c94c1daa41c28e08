namespace Mineria.Data
{
    public struct Fix64Circle
    {
        public Fix64Point Center;
        public Fix64 Radius;

        /// <summary>
        /// True if the circle and the rectangle share a point: the rectangle's point nearest the centre lies
        /// within Radius.
        /// </summary>
        public bool IntersectWith(Fix64Rect rect)
        {
            Fix64 nearestX = Center.X < rect.Left ? rect.Left : Center.X > rect.Right ? rect.Right : Center.X;
            Fix64 nearestY = Center.Y < rect.Bottom ? rect.Bottom : Center.Y > rect.Top ? rect.Top : Center.Y;
            Fix64 dx = Center.X - nearestX, dy = Center.Y - nearestY;
            return dx * dx + dy * dy <= Radius * Radius;
        }
    }
}
