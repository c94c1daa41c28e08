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

        /// <summary>The room the troops take in the city: each troop the room of its kind.</summary>
        public static long CalculateUnitSpace(System.Collections.Generic.IEnumerable<Troop> troops, SlotInfo city)
        {
            long space = 0;
            foreach (Troop troop in troops)
                space += troop.Amount * city.GetTroop(troop.Type, troop.Level).UnitSpace;
            return space;
        }
    }
}
