/// <summary>
/// Game data type; its members come with the jobs that use them.
/// </summary>
public sealed class SlotInfo : Mineria.Data.ObservableEntity
{
    /// <summary>The city's number and its cell on the map.</summary>
    [Column("MI")]
    public long ID;
    [Column("MX")]
    public int X;
    [Column("MY")]
    public int Y;
    [Column("MC")]
    public string ContinentID;
    [Column("MT")]
    public bool HasThrone;
    /// <summary>How many armies the city may have out at once.</summary>
    [Column("MQM")]
    public int MaxMarchQueue;
    public System.DateTime LastSpy;
    public System.DateTime AttackLock;
    public ResourceLoot Loot;

    public Continent Continent
    {
        get { return BundleOffer.Current.GetContinentBy(ContinentID); }
    }

    public void SetAttackLock(System.DateTime until, ResourceLoot loot)
    {
        AttackLock = until;
        Loot = loot;
    }

    /// <summary>How the city is seen (ijo), and where it stands (State).</summary>
    public enum None2 { Own, Visit, qal, sao, Local, War }

    public None2 ijo;
    [Column("MS")]
    public None2 State;
    [Column("MV")]
    public int CityType;
    [Column("MB")]
    public int Builders = 1;
    [Column("MO")]
    public float BarrackBoostRatio = 2f;
    [Column("MP")]
    public long BarrackBoostCost;
    [Column("MQ")]
    public float RecoverRate;
    [Column("MU")]
    public System.DateTime RecoverStart;
    [Column("MA")]
    public bool IsUnderAttackOrInvasion;
    [Column("MR")]
    public ServiceHub.Model.Troop[] Troops = new ServiceHub.Model.Troop[0];
    [Column("MN")]
    public long TotalTroopCapacity;
    /// <summary>The most room one march's troops may take.</summary>
    public long MaxArmySize;
    public long TroopsInHealing;
    public long NextBuilderCost, NextSageCost;
    /// <summary>The ores of a war city (types 58, 59, 61 harvest them); null elsewhere.</summary>
    public OreField Ores;
    /// <summary>Resource items waiting in the city (the type 9 building works while any is left).</summary>
    public readonly Mineria.Data.ObservableList<ServiceHub.Model.Item> Resources = new Mineria.Data.ObservableList<ServiceHub.Model.Item>();
    long crystal, mithril, gold, crystalStorage, mithrilStorage, goldStorage;

    [Column("R1")]
    public long Crystal { get { return crystal; } set { _SetProperty(ref crystal, value); } }
    [Column("R2")]
    public long Mithril { get { return mithril; } set { _SetProperty(ref mithril, value); } }
    [Column("R3")]
    public long Gold { get { return gold; } set { _SetProperty(ref gold, value); } }
    [Column("S1")]
    public long CrystalStorage { get { return crystalStorage; } set { _SetProperty(ref crystalStorage, value); } }
    [Column("S2")]
    public long MithrilStorage { get { return mithrilStorage; } set { _SetProperty(ref mithrilStorage, value); } }
    [Column("S3")]
    public long GoldStorage { get { return goldStorage; } set { _SetProperty(ref goldStorage, value); } }

    public long CrystalAvailable { get { return Crystal; } }
    public long MithrilAvailable { get { return Mithril; } }
    public long GoldAvailable { get { return Gold; } }
    public long CrystalStorageAvailable { get { return System.Math.Max(0, CrystalStorage - Crystal); } }
    public long MithrilStorageAvailable { get { return System.Math.Max(0, MithrilStorage - Mithril); } }
    public long GoldStorageAvailable { get { return System.Math.Max(0, GoldStorage - Gold); } }
    /// <summary>How much of each resource an attacker cannot take.</summary>
    [Column("P1")]
    public long CrystalStorageProtected;
    [Column("P2")]
    public long MithrilStorageProtected;
    [Column("P3")]
    public long GoldStorageProtected;
    public bool IsCrystalStorageFull { get { return Crystal >= CrystalStorage; } }
    public bool IsMithrilStorageFull { get { return Mithril >= MithrilStorage; } }
    public bool IsGoldStorageFull { get { return Gold >= GoldStorage; } }
    /// <summary>Wounded troops waiting to be healed.</summary>
    [Column("MW")]
    public long TotalWoundedTroop;
    [Column("MX2")]
    public long TotalWoundedTroopSpace;
    /// <summary>How many more resource and defence buildings the city may place.</summary>
    [Column("MRB")]
    public long ResourceBuildingSpace;
    [Column("MDB")]
    public long DefenseBuildingSpace;
    /// <summary>Whether an enemy scout is on its way to the city.</summary>
    [Column("MSP")]
    public bool IsUnderSpy;
    public long WorldX { get { return X; } }
    public long WorldY { get { return Y; } }

    public long TotalTroopCount
    {
        get
        {
            long count = 0;
            foreach (ServiceHub.Model.Troop troop in Troops)
                count += troop.Amount;
            return count;
        }
    }

    public long TotalTroopSpace { get { return ServiceHub.Model.Troop.CalculateUnitSpace(Troops, this); } }

    /// <summary>The stored amount of a resource: 1 crystal, 2 mithril, 3 gold.</summary>
    public long GetStoredAmount(int resource) { return resource == 1 ? Crystal : resource == 2 ? Mithril : Gold; }

    public long AvailableTroopCapacity
    {
        get
        {
            long count = TotalTroopCapacity;
            foreach (ServiceHub.Model.Troop troop in Troops)
                count -= troop.Amount;
            return count;
        }
    }

    public BuildingDefinition GetBuilding(long type, long level) { return ChestList.Current.GetBuilding(type, level); }

    /// <summary>The highest level of the building type.</summary>
    public long GetBuilding(long type) { return ChestList.Current.Buildings[type].Length - 1; }

    public BuildingDefinition GetTroop(long type, long level) { return ChestList.Current.GetTroop(type, level); }

    /// <summary>Counts wounded troops sent to heal as healing.</summary>
    public void ReserveTroops(ServiceHub.Model.Troop troop) { TroopsInHealing += troop.Amount; }
}
