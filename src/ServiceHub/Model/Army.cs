using System;

namespace ServiceHub.Model
{
    /// <summary>
    /// An army of the player on the world map; its members come with the jobs that use them.
    /// </summary>
    public sealed class Army
    {
        [Column("A")]
        public string ArmyID;
        [Column("B")]
        public LordInfo Lord;
        [Column("C")]
        public int State;
        /// <summary>When the current leg began and when it ends (from Source to Target, or back when Returning).</summary>
        [Column("F")]
        public DateTime StartTime;
        [Column("G")]
        public DateTime ArrivalTime;
        [Column("H")]
        public bool IsSpy;
        [Column("I")]
        public DateTime LastUpdate;
        [Column("J")]
        public Troop[] Troops;

        public bool IsSelected;

        public bool IsMarching
        {
            get { return State == ArmyState.Marching || State == ArmyState.Returning || State == ArmyState.Gathering || State == ArmyState.Reinforcing || State == ArmyState.Scouting; }
        }

        /// <summary>The resources the army carries.</summary>
        [Column("K")]
        public long Crystal;
        [Column("L")]
        public long Mithril;
        [Column("M")]
        public long Gold;
        [Column("N")]
        public long Gem;

        /// <summary>The current leg's length, and the seconds of it gone and left.</summary>
        public float TotalTime
        {
            get { return (float)(ArrivalTime - StartTime).TotalSeconds; }
        }

        public float ElapsedTime
        {
            get { return UnityEngine.Mathf.Clamp((float)(ServerClock.Now() - StartTime).TotalSeconds, 0f, TotalTime); }
        }

        public float RemainingTime
        {
            get { return TotalTime - ElapsedTime; }
        }

        public bool IsOwnedBy(PlayerState player)
        {
            return Lord != null && player != null && Lord.UserID == player.lid;
        }

        public bool IsOwnedBy(LordInfo lord)
        {
            return Lord != null && lord != null && Lord.UserID == lord.UserID;
        }
    }
}
