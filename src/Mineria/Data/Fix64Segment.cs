namespace Mineria.Data
{
    /// <summary>
    /// A line segment, as an attack's path from Start to End.
    /// </summary>
    public struct Fix64Segment
    {
        public Fix64Point Start;
        public Fix64Point End;
    }
}
