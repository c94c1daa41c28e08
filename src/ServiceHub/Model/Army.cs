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
        [Column("D")]
        public MapCell Source;
        [Column("E")]
        public MapCell Target;

        public global::Continent Continent
        {
            get { return Source == null ? null : Source.Continent; }
        }

        public System.Collections.Generic.HashSet<global::Continent> AffectedContinents
        {
            get { return new System.Collections.Generic.HashSet<global::Continent> { Source.Continent, Target == null ? Source.Continent : Target.Continent }; }
        }

        /// <summary>The army's map position now: along its leg while marching, else where it stands.</summary>
        public LocatedPointF CurrentMapPoint
        {
            get
            {
                MapCell from = State == ArmyState.Returning ? Target : Source, to = State == ArmyState.Returning ? Source : Target;
                if (to == null)
                    to = from;
                float total = TotalTime;
                float done = !IsMarching || total <= 0f ? 1f : ElapsedTime / total;
                return new LocatedPointF { Map = to.Continent, X = UnityEngine.Mathf.Lerp(from.X, to.X, done), Y = UnityEngine.Mathf.Lerp(from.Y, to.Y, done) };
            }
        }

        public LocatedPointF SelectionMapPoint
        {
            get { return CurrentMapPoint; }
        }

        /// <summary>The point whose block keeps a standing army.</summary>
        public LocatedPointF Affected
        {
            get { return IsMarching ? null : CurrentMapPoint; }
        }

        public UnityEngine.Vector2 CurrentLocation
        {
            get
            {
                LocatedPointF point = CurrentMapPoint;
                return point.Map.GetWorldPosition((UnityEngine.Vector2)point);
            }
        }

        public UnityEngine.Vector2 CurrentDisplayLocation
        {
            get { return CurrentLocation; }
        }

        [Column("O")]
        public string Name;
        /// <summary>The hero that leads the army, if any.</summary>
        [Column("P")]
        public Troop Hero;

        public long TotalUnitCount
        {
            get { return Troop.CalculateUnitCount(Troops); }
        }

        public string ArmyIcon
        {
            get { return Hero != null ? "ArmyIconHero" : "ArmyIcon"; }
        }

        public LocatedPointF CurrentDisplayMapPoint
        {
            get { return CurrentMapPoint; }
        }

        /// <summary>Standing in the field at its target.</summary>
        public bool IsCamping
        {
            get { return State == ArmyState.Idle; }
        }

        private static DateTime s_nextArmySendingTime;
        private static int s_nameCount;

        /// <summary>Whether a march sent from the city still waits for its reply (at most ten seconds).</summary>
        public static bool IsSendingArmyOngoing
        {
            get { return ServerClock.Now() < s_nextArmySendingTime; }
        }

        public static void SetNextArmySendingTime()
        {
            s_nextArmySendingTime = ServerClock.Now().AddSeconds(10);
        }

        public static void ClearNextArmySendingTime()
        {
            s_nextArmySendingTime = DateTime.MinValue;
        }

        /// <summary>A name for a new army: the player's name and a running number.</summary>
        public static string GetRandomName()
        {
            return PlayerState.Current.Name + " " + ++s_nameCount;
        }

        /// <summary>What the troops carry, each kind's load from the player's tables (the player is the grid source callers pass).</summary>
        public float GetArmyResourceLoad(IGridSource player)
        {
            return Troop.CalculateResourceLoad(Troops, (PlayerState)player);
        }

        public float GetArmyGoldLoad(IGridSource player)
        {
            return Troop.CalculateGoldLoad(Troops, (PlayerState)player) * ConfigData.Current.RankingDecayRate;
        }

        public float GetArmyGemLoad(IGridSource player)
        {
            return GetArmyGoldLoad(player);
        }
}
}
