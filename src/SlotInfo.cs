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
    public enum CityMode { Own, Visit, qal, sao, Local, War }

    public CityMode ijo;
    [Column("MS")]
    public CityMode State;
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
    /// <summary>The city's name as the march sources list shows it, and where it stands: in world, and as a point of its continent.</summary>
    public string DisplayName { get { return PlayerState.Current.Name; } }

    public UnityEngine.Vector2 MapLocation { get { return Continent.GetWorldPosition(new UnityEngine.Vector2(X, Y)); } }

    public LocatedPointF MapPoint { get { return new LocatedPointF { Map = Continent, X = X, Y = Y }; } }

    public bool IsUnderAttack { get { return IsUnderAttackOrInvasion; } }

    /// <summary>The city's troops as a list; the entries are the city's own.</summary>
    public System.Collections.Generic.List<ServiceHub.Model.Troop> TroopList { get { return new System.Collections.Generic.List<ServiceHub.Model.Troop>(Troops); } }

    public long WorldX { get { return X; } }
    public long WorldY { get { return Y; } }

    public long TotalTroopCount { get { return ServiceHub.Model.Troop.CalculateUnitCount(Troops); } }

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

    public delegate void CityEventHandler(BuildingState technology, int kind, int change);
    public delegate void StateHandler(Building building, long previous, long state);
    public delegate void TroopsHandler(ServiceHub.Model.Troop[] troops, Building owner);

    [Exposed]
    public readonly Mineria.Data.ObservableList<Building> Buildings = new Mineria.Data.ObservableList<Building>();
    public Building SelectedBuilding;
    event CityEventHandler cityEvent;
    event StateHandler stateEvent;
    event TroopsHandler troopsEvent;

    [Column("ML")]
    public Building[] BuildingArray
    {
        get { return Buildings.ToArray(); }
        set
        {
            Buildings.Clear();
            foreach (Building building in value)
                building.Parent = this;
            Buildings.AddRange(value);
        }
    }

    /// <summary>The builders not busy with an upgrade or a demolition.</summary>
    public int AvailableBuilderCount
    {
        get { return Builders - System.Linq.Enumerable.Count(Buildings, building => building.IsUpgrading); }
    }

    public Building CityHall { get { return FindBuilding(0); } }

    /// <summary>Whether a building of the type stands at the level or above; type -1 needs none.</summary>
    public bool HasResource(long type, long level)
    {
        return type < 0 || System.Linq.Enumerable.Any(Buildings, building => building.BuildingTypeId == type && building.Level >= level);
    }

    public const int CitySize = 40;

    /// <summary>The city's sages, and those not busy with a research.</summary>
    public int SageCount = 1;
    public int AvailableSageCount { get { return SageCount - (PlayerState.Current.TechnologyInResearch != null ? 1 : 0); } }

    /// <summary>The city's ground, cell by cell: true where a unit may walk, everywhere but inside a building (its edge is walkable).</summary>
    public bool[,] Grid
    {
        get
        {
            bool[,] grid = new bool[CitySize, CitySize];
            for (int x = 0; x < CitySize; x++)
                for (int y = 0; y < CitySize; y++)
                    grid[x, y] = true;
            foreach (Building building in Buildings)
            {
                Mineria.Data.Rectangle box = building.BoundingBox;
                for (long x = System.Math.Max(0, box.Left + 1); x < System.Math.Min(CitySize, box.Right - 1); x++)
                    for (long y = System.Math.Max(0, box.Top + 1); y < System.Math.Min(CitySize, box.Bottom - 1); y++)
                        grid[x, y] = false;
            }
            return grid;
        }
    }

    /// <summary>A troop kind at a level, from the troop table.</summary>
    public GridCell GetCell(int type, int level) { return CurrencyList.Current.GetTroop(type, level); }

    /// <summary>Follows every change of the city.</summary>
    public void AddChangedHandler(System.ComponentModel.PropertyChangedEventHandler handler) { PropertyChanged += handler; }
    public void RemoveChangedHandler(System.ComponentModel.PropertyChangedEventHandler handler) { PropertyChanged -= handler; }

    /// <summary>Whether the cell lies inside the city and under no building.</summary>
    public bool IsValid(Mineria.Data.Point cell)
    {
        if (cell.X < 0 || cell.Y < 0 || cell.X >= CitySize || cell.Y >= CitySize)
            return false;
        foreach (Building building in Buildings)
        {
            Mineria.Data.Rectangle box = building.BoundingBox;
            if (cell.X >= box.Left && cell.X < box.Right && cell.Y >= box.Top && cell.Y < box.Bottom)
                return false;
        }
        return true;
    }

    /// <summary>Buys the resources for the player's gems, on the server too (batch action 204, the resources in Loot).</summary>
    public void BuyResources(PlayerState player, long crystal, long mithril, long gold)
    {
        UserBatchCommand.Execute(204, new BattleReport { Name = ID.ToString(), Loot = new ResourceLoot { Crystal = crystal, Mithril = mithril, Gold = gold } }, ServerClock.GetTime());
        player.Gem -= (long)System.Math.Ceiling((crystal + mithril + gold) * PlayerStats.Current.GemsPerResource);
        Crystal += crystal; Mithril += mithril; Gold += gold;
    }

    public void AddListener(CityEventHandler handler) { cityEvent += handler; }
    public void RemoveListener(CityEventHandler handler) { cityEvent -= handler; }
    public void AddListener(StateHandler handler) { stateEvent += handler; }
    public void RemoveListener(StateHandler handler) { stateEvent -= handler; }
    public void AddListener(TroopsHandler handler) { troopsEvent += handler; }
    public void RemoveListener(TroopsHandler handler) { troopsEvent -= handler; }

    public void TechnologyStateUpdated(BuildingState technology, int kind, int change)
    {
        if (cityEvent != null)
            cityEvent(technology, kind, change);
    }

    public void BuildingStateUpdated(Building building, long previous, long state)
    {
        if (stateEvent != null)
            stateEvent(building, previous, state);
    }

    public void BuildingWorkingStateUpdated(Building building)
    {
        _NotifyPropertyChanged("Buildings");
        if (workingEvent != null)
            workingEvent(building);
    }

    event Callback<Building> workingEvent;
    public void AddListener(Callback<Building> handler) { workingEvent += handler; }
    public void RemoveListener(Callback<Building> handler) { workingEvent -= handler; }

    public void BuildingTroopUpgraded(Building building) { _NotifyPropertyChanged("Troops"); }

    public void ModifyTroops(ServiceHub.Model.Troop troop) { ModifyTroops(new[] { troop }, null); }

    /// <summary>Adds the troops to the city's (a negative amount takes them away).</summary>
    public void ModifyTroops(ServiceHub.Model.Troop[] troops, Building owner)
    {
        var list = new System.Collections.Generic.List<ServiceHub.Model.Troop>(Troops);
        ServiceHub.Model.Troop.AddTroops(list, troops);
        Troops = list.ToArray();
        if (troopsEvent != null)
            troopsEvent(troops, owner);
    }

    /// <summary>Builds the building on its slot, or raises it a level, from the city's resources.</summary>
    public void UpgradeBuilding(PlayerState user, Building building) { building.TryBuildOrUpgrade(user, ServerClock.GetNow(), false); }

    /// <summary>Raises the building a level at once, the lacking part paid in gems.</summary>
    public void InstantUpgradeBuilding(PlayerState user, Building building) { building.TryUpgrade(user, ServerClock.GetNow()); }

    /// <summary>Harvests what the building made.</summary>
    public void Harvest(Building building) { building.Harvest(ServerClock.GetNow()); }

    /// <summary>Finishes the technology's research at once for gems.</summary>
    public void FinishResearchWithGems(PlayerState user, Building building, int technology) { building.FinishTechnologyWithGems(user, technology, ServerClock.GetNow()); }

    /// <summary>Stops the building's upgrade; the building stays at its level.</summary>
    public void CancelUpgrade(Building building)
    {
        System.DateTime now = ServerClock.GetNow();
        UserBatchCommand.Execute(207, new BattleReport { Name = ID.ToString(), StartTicks = building.BuildingId }, now);
        RequestBatcher.GetInstance().FlushBatch();
        building.BeginUpdate();
        building.State = 1;
        building.UpgradeReady = now;
        building.EndUpdate();
    }

    /// <summary>Whether the building may stand where it is: inside the city and over no other building.</summary>
    public bool IsPlacementValid(Building building)
    {
        Mineria.Data.Rectangle box = building.BoundingBox;
        return box.Left >= 0 && box.Top >= 0 && box.Right <= CitySize && box.Bottom <= CitySize && !System.Linq.Enumerable.Any(Buildings, other => other != building
            && other.BoundingBox.Left < box.Right && box.Left < other.BoundingBox.Right && other.BoundingBox.Top < box.Bottom && box.Top < other.BoundingBox.Bottom);
    }

    /// <summary>Ends placing a new building: cancelled, it goes; else it is built where it stands. True once placing is over.</summary>
    public bool EndPlacing(PlayerState user, Building building, bool cancel)
    {
        if (cancel)
        {
            Buildings.Remove(building);
            return true;
        }
        building.State = 1;
        building.TryBuildOrUpgrade(user, ServerClock.GetNow(), false);
        if (building.State != 0)
            building.State = -1;
        return building.State == 0;
    }

    /// <summary>What the city's producers of each resource make an hour.</summary>
    public long CrystalProductionRate { get { return ProductionOf(1, 58); } }
    public long MithrilProductionRate { get { return ProductionOf(2, 59); } }
    public long GoldProductionRate { get { return ProductionOf(0, 61); } }

    long ProductionOf(long type, long oreType)
    {
        long rate = 0;
        foreach (Building building in Buildings)
            if ((building.BuildingTypeId == type || building.BuildingTypeId == oreType) && building.Info.Category == 1)
                rate += building.EffectiveProduction;
        return rate;
    }

    /// <summary>The city's first building of the type; null without one.</summary>
    public Building FindBuilding(long type) { return System.Linq.Enumerable.FirstOrDefault(Buildings, building => building.BuildingTypeId == type); }

    /// <summary>Queues the troops for training in the building; false if any was refused.</summary>
    public bool BeginTroopRecruitment(Building building, ServiceHub.Model.Troop[] troops)
    {
        bool queued = true;
        foreach (ServiceHub.Model.Troop troop in troops)
            queued &= building.QueueTroopTraining((ServiceHub.Model.Troop)troop.Clone(), ServerClock.GetTime());
        return queued;
    }

    /// <summary>Cancels that many queued troops of the kind; their cost comes back.</summary>
    public void TransferArmyToTroop(Building building, ServiceHub.Model.Troop troop) { building.CancelTroopTraining(troop, ServerClock.GetTime()); }

    /// <summary>Queues the city's own troops in the building (type 17), taking them from its soldiers.</summary>
    public bool SpendResources(Building building, ServiceHub.Model.Troop[] troops)
    {
        bool queued = BeginTroopRecruitment(building, troops);
        if (queued)
            Troops = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(Troops, soldier => new ServiceHub.Model.Troop { Type = soldier.Type, Level = soldier.Level, Amount = soldier.Amount - ServiceHub.Model.Troop.GetTroopCountByType(troops, soldier.Type) }));
        return queued;
    }

    /// <summary>Cancels queued troops of building type 17; they return to the city's soldiers.</summary>
    public void TransferTroopToArmy(Building building, ServiceHub.Model.Troop troop)
    {
        TransferArmyToTroop(building, troop);
        System.Collections.Generic.List<ServiceHub.Model.Troop> soldiers = new System.Collections.Generic.List<ServiceHub.Model.Troop>(Troops);
        ServiceHub.Model.Troop.AddTroop(soldiers, troop);
        Troops = soldiers.ToArray();
    }

    /// <summary>Queues the troops and finishes them at once for gems.</summary>
    public bool ApplyArmyPreset(PlayerState user, Building building, ServiceHub.Model.Troop[] troops)
    {
        bool queued = BeginTroopRecruitment(building, troops);
        if (queued)
            building.FinishTroopTrainingWithGems(user, ServerClock.GetTime());
        return queued;
    }

    public void DropBuilding(Building building) { if (SelectedBuilding == building) SelectedBuilding = null; }

    /// <summary>The city's map position.</summary>
    public int MapX { get { return X; } }
    public int MapY { get { return Y; } }
}
