namespace Mineria.Data
{
    /// <summary>
    /// A rectangle given by its centre and size, y growing upward: Bottom is the lower edge, Top the upper one.
    /// </summary>
    public struct Fix64Rect
    {
        public Fix64Point Center;
        public Fix64 Width;
        public Fix64 Height;

        public Fix64 Left { get { return Center.X - Width / (Fix64)2; } }
        public Fix64 Right { get { return Center.X + Width / (Fix64)2; } }
        public Fix64 Bottom { get { return Center.Y - Height / (Fix64)2; } }
        public Fix64 Top { get { return Center.Y + Height / (Fix64)2; } }
    }
}
