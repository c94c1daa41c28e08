namespace ServiceHub.Model
{
    /// <summary>
    /// An amount of troops of one type and level; its other members come with the jobs that use them.
    /// </summary>
    public sealed class Troop : Mineria.Data.ObservableEntity
    {
        [Column("A")]
        public int Type;
        [Column("B")]
        public int Level;
        private long amount;

        /// <summary>Observed, so that lists watching their troops see a changed amount.</summary>
        [Column("C")]
        public long Amount
        {
            get { return amount; }
            set { _SetProperty("Amount", ref amount, value); }
        }

        public object Clone()
        {
            return new Troop { Type = Type, Level = Level, Amount = Amount };
        }

        /// <summary>Adds the amount to the list's entry of the same type, or a copy of the troop as a new entry.</summary>
        public static void AddTroop(System.Collections.Generic.IList<Troop> troops, Troop troop)
        {
            foreach (Troop entry in troops)
                if (entry.Type == troop.Type)
                {
                    entry.Amount += troop.Amount;
                    return;
                }
            troops.Add((Troop)troop.Clone());
        }

        public static void AddTroops(System.Collections.Generic.IList<Troop> troops, System.Collections.Generic.IEnumerable<Troop> added)
        {
            foreach (Troop troop in System.Linq.Enumerable.ToList(added))
                AddTroop(troops, troop);
        }

        /// <summary>Takes the amount off the list's entry of the same type (not below 0); removeEmpty drops an entry left at 0.</summary>
        public static void RemoveTroop(System.Collections.Generic.IList<Troop> troops, Troop troop, bool removeEmpty)
        {
            for (int i = 0; i < troops.Count; i++)
                if (troops[i].Type == troop.Type)
                {
                    troops[i].Amount = System.Math.Max(0, troops[i].Amount - troop.Amount);
                    if (removeEmpty && troops[i].Amount == 0)
                        troops.RemoveAt(i);
                    return;
                }
        }

        public static long CalculateUnitCount(System.Collections.Generic.IEnumerable<Troop> troops)
        {
            long count = 0;
            foreach (Troop troop in troops)
                count += troop.Amount;
            return count;
        }

        public static long GetTroopCountByType(System.Collections.Generic.IEnumerable<Troop> troops, int type)
        {
            long count = 0;
            foreach (Troop troop in troops)
                if (troop.Type == type)
                    count += troop.Amount;
            return count;
        }

        public static System.Collections.Generic.List<Troop> CopyTroops(System.Collections.Generic.IEnumerable<Troop> troops)
        {
            System.Collections.Generic.List<Troop> copies = new System.Collections.Generic.List<Troop>();
            foreach (Troop troop in troops)
                copies.Add((Troop)troop.Clone());
            return copies;
        }

        /// <summary>The room the troops take, each troop the room of its kind in the grid's table.</summary>
        public static long CalculateUnitSpace(System.Collections.Generic.IEnumerable<Troop> troops, IGridSource grid)
        {
            long space = 0;
            foreach (Troop troop in troops)
                space += troop.Amount * grid.GetCell(troop.Type, troop.Level).UnitSpace;
            return space;
        }

        /// <summary>The room the troops take in the city: each troop the room of its kind.</summary>
        public static long CalculateUnitSpace(System.Collections.Generic.IEnumerable<Troop> troops, SlotInfo city)
        {
            long space = 0;
            foreach (Troop troop in troops)
                space += troop.Amount * city.GetTroop(troop.Type, troop.Level).UnitSpace;
            return space;
        }

        /// <summary>The resources the troops carry: each troop the capacity of its kind.</summary>
        public static long CalculateResourceLoad(System.Collections.Generic.IEnumerable<Troop> troops, PlayerState player)
        {
            long load = 0;
            foreach (Troop troop in troops)
                load += troop.Amount * player.MainCity.GetTroop(troop.Type, troop.Level).Capacity;
            return load;
        }

        public static long CalculateGoldLoad(System.Collections.Generic.IEnumerable<Troop> troops, PlayerState player)
        {
            return CalculateResourceLoad(troops, player);
        }
}
}
