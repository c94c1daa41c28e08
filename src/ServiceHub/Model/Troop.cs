namespace ServiceHub.Model
{
    /// <summary>
    /// An amount of troops of one type and level; its other members come with the jobs that use them.
    /// </summary>
    public sealed class Troop
    {
        [Column("A")]
        public int Type;
        [Column("B")]
        public int Level;
        [Column("C")]
        public long Amount;
    }
}
