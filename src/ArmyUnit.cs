/*
 * Simulates one battle unit, which is either a group of identical troops or a single building,
 * with a fixed-point position, per-member health, an alive count and a current action of Idle,
 * Walk or Attack. The engine orders units by UpdateTime (CompareTo breaks ties by UnitID) and
 * calls SetUpdateTime to make each decision: idle units look for targets, walking units recheck
 * their opponent, and attacking units fire through StatusUpdated once the cooldown has passed.
 * Movement is asynchronous: RequestPath stores a pending handle and polls it, ReportMovement hands
 * over the waypoint list, and Refresh then moves the unit along it tick by tick. Damage arrives
 * through Subscribe(Fix64, int), which removes members one at a time, moves resources from
 * buildings into map.ArmyLoad and credits honor. Refresh(long, string) applies commands that are
 * deserialized from a payload into ArmyState.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mineria.Data;
using ServiceHub.Model;

public sealed class ArmyUnit : ObservableEntity, IUnitRecord, IBattleUnit, IMovementListener, IComparable<IUnitRecord>, IBatchableUpdate, INotifyPropertyChanged, IPositioned
{
    /// <summary>
    /// Opponent is the unit being walked toward; opponentPosition is where it stood when it was
    /// chosen, and IsOpponentInRange compares the two to notice that it has moved.
    /// </summary>
    private IBattleUnit opponent;
    private Fix64Point opponentPosition;
    private IBattleContext map;
    /// <summary>
    /// Time of the last shot fired. An attack fires only once lastIdleTime plus the attack's
    /// Cooldown is at or before the current time.
    /// </summary>
    private long lastIdleTime;
    /// <summary>
    /// Troops held inside an army-station building, taken from ArmyState.Troops.
    /// stationedUnitsCount is the sum of their Amount values and is lowered as troops are deployed.
    /// </summary>
    private Troop[] members;
    private long stationedUnitsCount;
    /// <summary>
    /// Handle of the path request in flight. While it is non-null, SetUpdateTime polls it and makes
    /// no decisions, and ReportMovement acts only while it is set.
    /// </summary>
    private object refreshIdleAction = null;
    /// <summary>
    /// Zero means the dead shield has never triggered. UseDeadShield requires zero, so the shield
    /// can fire at most once per unit.
    /// </summary>
    protected long shieldExpiryTick;
    protected bool upgrading;
    protected int typeId;
    protected int level;
    protected int totalAmount;
    protected int aliveCount;
    protected ArmyView viewInfo;
    protected ArmyUnitData unitInfo;
    /// <summary>
    /// sequenceStep counts the sequential attacks fired so far. sequenceTotal is the sum of Prob
    /// over AttackInfos; it is computed lazily and then kept.
    /// </summary>
    protected int sequenceStep;
    protected int sequenceTotal;
    /// <summary>
    /// Attack chosen for the next shot. It stays null until ArmyAttackInfo is first read.
    /// </summary>
    private AttackData _LastAttackInfo = null;
    protected bool suddenDeathActive;
    protected bool selected;
    private bool _HasShield;
    protected long capacityValue;
    /// <summary>
    /// Full health of one member. Damage types 1 and 3 lower it permanently, which also caps the
    /// health of every member that comes forward after this one.
    /// </summary>
    protected Fix64 perUnitHealth;
    /// <summary>
    /// Health of the front member only. The other aliveCount - 1 members are implicitly at
    /// perUnitHealth.
    /// </summary>
    protected Fix64 currentHealth;
    protected float honorValue;
    private BuildingInfo _BuildingData;
    protected UnitAction currentAction;
    protected IPositioned targetEntity;
    /// <summary>
    /// Wall-clock seconds, taken from ServerClock and not from simulation ticks, at which the
    /// current waypoint should be reached.
    /// </summary>
    protected float arrivalDeadline;
    /// <summary>
    /// Remaining waypoints of the delivered path, consumed from the front by MoveToNextWaypoint.
    /// </summary>
    private List<Fix64Point> _TargetPositionsWithinRange;
    private Fix64Point _Position;
    protected int unitIdentifier;
    protected int ownerTag;
    protected long lastUpdate;
    /// <summary>
    /// Set by Reset and cleared by Stamp. While it is set, incoming damage is ignored, apart from
    /// the version exception in Subscribe.
    /// </summary>
    private bool suspended;
    private DisposableEvent StatusUpdated = new DisposableEvent();

    public ArmyUnit(int id, int unitTag,
        int type, int unitLevel, int unitAmount,
        ArmyView viewInfo, ArmyUnitData unitInfo,
        int celX, int celY, long vision, bool isUpgrading,
        BuildingInfo buildingInfo,
        IBattleContext context
        )
    {
        unitIdentifier = id;
        ownerTag = unitTag;
        typeId = type;
        level = unitLevel;
        totalAmount = unitAmount;
        aliveCount = unitAmount;
        this.viewInfo = viewInfo;
        this.unitInfo = unitInfo;
        upgrading = isUpgrading;
        _BuildingData = buildingInfo;
        map = context;
        currentAction = UnitAction.Idle;
        arrivalDeadline = 0f;
        _Position = new Fix64Point(celX, celY);
        // A building's health comes from its BuildingInfo.MaxHealth; a troop's comes from its unit
        // data. The front member starts at full health.
        perUnitHealth = (buildingInfo != null) ? (Fix64)buildingInfo.MaxHealth : unitInfo.UnitHealth;
        currentHealth = perUnitHealth;
        capacityValue = vision;
        targetEntity = null;
        opponent = null;
        lastUpdate = 0;
        lastIdleTime = 0;
        members = null;
        stationedUnitsCount = 0;
        refreshIdleAction = null;
        // Runs last because it reads map, the type and the level, which are all assigned above.
        // members is still null here, so stations get the plain building honor.
        RefreshHonor();
    }

    public static string AI_VERSION
    {
        // Chooses between two looked-up strings according to flag 48 of the current
        // NotificationList. When there is no current list, the first string is used.
        get
        {
            string version = MessageFactory.LookupString(1648974012);
            if (NotificationList.Current != null && NotificationList.Current.IsFlagSet(48))
            {
                version = MessageFactory.LookupString(1648973992);
            }
            return version;
        }
    }

    public static string BATTLE_ENGINE_VERSION
    {
        // Joins the fixed engine string and AI_VERSION with the same format that
        // IsSupportedVersion uses to build the strings it compares against.
        get { return FormatVersion(MessageFactory.LookupString(1648973908), AI_VERSION); }
    }

    public static bool IsSupportedVersion(string version)
    {
        // Accepts exactly eight formatted engine/version pairs. All of them share the same engine
        // part, and any other string returns false.
        return version == FormatVersion(MessageFactory.LookupString(1648973908), MessageFactory.LookupString(1648973908))
            || version == FormatVersion(MessageFactory.LookupString(1648973908), MessageFactory.LookupString(1648973888))
            || version == FormatVersion(MessageFactory.LookupString(1648973908), MessageFactory.LookupString(1648973900))
            || version == FormatVersion(MessageFactory.LookupString(1648973908), MessageFactory.LookupString(1648973944))
            || version == FormatVersion(MessageFactory.LookupString(1648973908), MessageFactory.LookupString(1648973924))
            || version == FormatVersion(MessageFactory.LookupString(1648973908), MessageFactory.LookupString(1648974012))
            || version == FormatVersion(MessageFactory.LookupString(1648973908), MessageFactory.LookupString(1648973840))
            || version == FormatVersion(MessageFactory.LookupString(1648973908), MessageFactory.LookupString(1648973992));
    }

    public static string ExtractSuffix(string text)
    {
        // Returns the part after the slash only when the text holds exactly one '/'. For example
        // "x/y" gives "y", while "x" and "x/y/z" both give null.
        string suffix = null;
        string[] parts = text.Split(new char[] { '/' });
        if (parts != null && parts.Length == 2)
        {
            suffix = parts[1];
        }
        return suffix;
    }

    private static string FormatVersion(string engine, string version)
    {
        return string.Format(MessageFactory.LookupString(1648917930), engine, version);
    }

    public static int MirrorSide(int tag)
    {
        // Swaps sides 1 and 2 to get the enemy side. Any other tag is returned unchanged, so
        // searches for such a unit look at its own tag.
        int result = tag;
        switch (tag)
        {
            case 1:
                result = 2;
                break;
            case 2:
                result = 1;
                break;
        }
        return result;
    }

    public IBattleUnit Opponent
    {
        get { return opponent; }
        // The position is captured at assignment time. This is why EngageOpponent sets Opponent
        // before it requests a path.
        set
        {
            _SetProperty<IBattleUnit>(MessageFactory.LookupString(1648941299), ref opponent, value);
            if (opponent != null)
            {
                opponentPosition = ((IPositioned)opponent).Position;
            }
        }
    }
    private bool _IsAttackerArmyCamp
    {
        // Side-1 units holding stationed troops. They search the whole map for targets and skip
        // the target-validity check while attacking.
        get { return (this.UnitTag == 1 && this.stationedUnitsCount > 0); }
    }

    public void ReportMovement(object sender, long time, List<Fix64Point> path)
    {
        // With no request pending, for example after CancelPendingMove has cleared the handle, a
        // delivered path is dropped.
        if (refreshIdleAction == null)
        {
            return;
        }
        _TargetPositionsWithinRange = path;
        ResumePath(time);
    }

    protected string InternalName
    {
        get
        {
            // Builds the name from the formatted UnitID, a prefix for tags 1 to 4 (other tags get
            // none), and then the definition name and level. Buildings look up the building table
            // and troops look up the troop table.
            string name = string.Format(MessageFactory.LookupString(1648973852), UnitID);
            switch (UnitTag)
            {
                case 1:
                    name = string.Concat(MessageFactory.LookupString(1648973839), name);
                    break;
                case 2:
                    name = string.Concat(MessageFactory.LookupString(1648973880), name);
                    break;
                case 3:
                    name = string.Concat(MessageFactory.LookupString(1648973861), name);
                    break;
                case 4:
                    name = string.Concat(MessageFactory.LookupString(1648973870), name);
                    break;
            }
            if (StatHelper.IsBuilding(this))
            {
                name += string.Format(MessageFactory.LookupString(1648974811), map.QueryBuilding(UnitType, UnitLevel, UnitTag).Name, UnitLevel);
            }
            else
            {
                name += string.Format(MessageFactory.LookupString(1648974811), map.Query(StatHelper.ToTroopType(UnitType), UnitLevel, UnitTag).Name, UnitLevel);
            }
            return name;
        }
    }

    protected TargetStrategy Strategy
    {
        get
        {
            // Buildings always use Global. Troops take the strategy configured for their troop
            // type and side.
            TargetStrategy strategy = TargetStrategy.Global;
            if (!StatHelper.IsBuilding(this))
            {
                strategy = map.QueryStrategy(StatHelper.ToTroopType(UnitType), UnitTag);
            }
            return strategy;
        }
    }

    private bool UseDeadShield()
    {
        bool activated = false;
        // The checks short-circuit, so a random number is drawn only when the shield is unused and
        // ShieldChance is positive. The chance is per mille: with ShieldChance 250, only rolls 0
        // to 249 out of 0 to 999 activate it.
        if (shieldExpiryTick == 0 && ArmyUnitInfo.ShieldChance > 0 && map.Engine.NextRandom() % 1000 < ArmyUnitInfo.ShieldChance)
        {
            shieldExpiryTick = map.Engine.CurrentTick() + unitInfo.ShieldDuration;
            RefreshHasShield();
            activated = true;
        }
        return activated;
    }

    private void RefreshHasShield()
    {
        // Recomputed on every SetUpdateTime, so the flag turns off on its own once the current
        // tick passes shieldExpiryTick.
        _SetProperty<bool>(MessageFactory.LookupString(1648974797), ref _HasShield, shieldExpiryTick > map.Engine.CurrentTick());
    }

    public bool IsUpgrading
    {
        get { return upgrading; }
    }
    public int UnitType
    {
        get { return typeId; }
    }
    public int UnitLevel
    {
        get { return level; }
    }
    public int UnitAmount
    {
        get { return totalAmount; }
    }
    public int AliveUnitAmount
    {
        get { return aliveCount; }
    }
    public string UnitName
    {
        get { return InternalName; }
    }

    public OwnerKind OwnerType
    {
        get
        {
            // Tag 1 maps to Attacker and tag 2 to Defender. Every other tag falls back to
            // Aggressor.
            OwnerKind result = OwnerKind.Aggressor;
            switch (ownerTag)
            {
                case 1:
                {
                    result = OwnerKind.Attacker;
                }
                break;
                case 2:
                {
                    result = OwnerKind.Defender;
                }
                break;
            }
            return result;
        }
    }
    public ArmyView ArmyViewInfo
    {
        get { return viewInfo; }
    }
    public ArmyUnitData ArmyUnitInfo
    {
        get { return unitInfo; }
    }

    private void MoveToNextAttackIfNeeded()
    {
        // Only units whose default attack is sequential or has a secondary attack move on after
        // each shot. Every other unit keeps reusing the cached attack.
        if (unitInfo.DefaultAttackInfo.IsSequential || unitInfo.DefaultAttackInfo.HasSecondaryAttack)
        {
            sequenceStep++;
            UpdateNextAttackInfoIfNeeded();
        }
    }

    private void UpdateNextAttackInfoIfNeeded()
    {
        // Each pick starts again from the default attack, so a roll that matches no entry leaves
        // the default in place.
        _LastAttackInfo = unitInfo.DefaultAttackInfo;
        if (unitInfo.AttackInfos != null && unitInfo.AttackInfos.Length > 0)
        {
            if (_LastAttackInfo.IsSequential)
            {
                // Example: with Probs [2, 1] the total is 3. Steps 0 and 1 pick the first entry,
                // step 2 picks the second, and step 3 wraps back to the first.
                if (sequenceTotal == 0)
                {
                    foreach (AttackData info in unitInfo.AttackInfos)
                    {
                        sequenceTotal += info.Prob;
                    }
                }
                SearchAttackInfoWithinRange(sequenceStep % sequenceTotal);
            }
            // This tests the flag of whichever entry is current after the sequential pick, so the
            // chosen entry decides whether a random per-mille roll then replaces it.
            if (_LastAttackInfo.HasSecondaryAttack)
            {
                SearchAttackInfoWithinRange(map.Engine.NextRandom() % 1000);
            }
        }
    }

    private void SearchAttackInfoWithinRange(int range)
    {
        // Walks the cumulative weights. With Probs [300, 700] and a roll of 450, the first entry
        // fails (450 ≥ 300), the roll drops to 150, and the second entry is chosen. A roll past
        // the total changes nothing.
        foreach (AttackData info in unitInfo.AttackInfos)
        {
            if (range < info.Prob)
            {
                _LastAttackInfo = info;
                break;
            }
            range -= info.Prob;
        }
    }

    private AttackData ArmyAttackInfo
    {
        get
        {
            if (_LastAttackInfo == null)
            {
                UpdateNextAttackInfoIfNeeded();
            }
            return _LastAttackInfo;
        }
    }
    public bool IsSuddenDeath
    {
        get { return suddenDeathActive; }
    }
    public bool IsInvincible
    {
        get
        {
            bool invincible = true;
            // Traps and units holding stationed troops are always invincible. Any other unit of
            // type 60 is invincible only while its side has more than one unit.
            if (!unitInfo.IsTrap && (members == null || stationedUnitsCount <= 0))
            {
                invincible = UnitType == 60 && map.Engine.GetUnits(UnitTag).Count > 1;
            }
            return invincible;
        }
    }

    public bool HasStationedUnits
    {
        get { return stationedUnitsCount > 0; }
    }
    public bool IsSelected
    {
        get { return selected; }
        set { _SetProperty<bool>(MessageFactory.LookupString(1648974249), ref selected, value); }
    }
    public bool IsShielded
    {
        get { return _HasShield; }
    }
    public long Capacity
    {
        get { return capacityValue; }
    }
    public Fix64 Health
    {
        get { return currentHealth; }
    }
    public float Honor
    {
        get { return honorValue; }
    }

    public bool ShowArmyCampOnIdle
    {
        get { return false; }
    }
    public bool ShowLoadingCircle
    {
        get { return false; }
    }
    public BuildingInfo BuildingData
    {
        get { return _BuildingData; }
    }
    public CoatOfArms GuildCoA
    {
        get { return null; }
    }
    public UnitAction Action
    {
        get { return currentAction; }
    }
    public IPositioned Target
    {
        get { return targetEntity; }
    }
    public float ArrivalTime
    {
        get { return arrivalDeadline; }
    }

    public void Subscribe(UnitEventHandler handler)
    {
        StatusUpdated.Register(handler);
    }

    public void Unsubscribe(UnitEventHandler handler)
    {
        StatusUpdated.Unregister(handler);
    }

    public void Subscribe()
    {
        // Deals damage of type 3 equal to the full per-member health. That drains perUnitHealth to
        // zero, so the whole group dies in one call unless the dead shield triggers. The
        // sudden-death flag is set afterwards.
        Subscribe(perUnitHealth, 3);
        suddenDeathActive = true;
    }

    public void Subscribe(Fix64 amount, int damageType)
    {
        // While suspended, damage is ignored unless the suffix of the engine's version tag matches
        // one particular looked-up string. An active shield blocks all damage.
        if (suspended && ExtractSuffix(map.Engine.VersionTag()) != MessageFactory.LookupString(1648973840))
        {
            return;
        }
        if (IsShielded)
        {
            return;
        }

        // Type 0 caps the damage at the front member's health, so nothing spills over to the next
        // member. Types 1 and 3 do the same after lowering perUnitHealth. Type 2 and any unlisted
        // type leave remained at the full amount, so the excess carries through to later members.
        Fix64 remained = amount;
        switch (damageType)
        {
            case 0:
            {
                remained = Fix64.Min(amount, currentHealth);
            }
            break;
            case 1:
            {
                perUnitHealth -= (Fix64)Math.Min((int)perUnitHealth, (int)amount);
                remained = Fix64.Min(amount, currentHealth);
            }
            break;
            case 2:
            {
            }
            break;
            case 3:
            {
                perUnitHealth -= Fix64.Min(perUnitHealth, amount);
                remained = Fix64.Min(amount, currentHealth);
            }
            break;
        }

        // Example for type 2: damage 250 on members of 100 health with 5 alive. The first pass
        // kills one (4 left, 150 to go), the second kills another (3 left, 50 to go), and the
        // third leaves the front member at 50.
        while (remained > Fix64.Zero)
        {
            amount = Fix64.Min(amount, currentHealth);

            remained -= amount;

            // Steals resources in proportion to the share of the building's current, pre-hit
            // health that this hit removes. It stops for a building already at zero.
            if (StatHelper.IsBuilding(this) &&
                Health > Fix64.Zero &&
                BuildingData != null &&
                BuildingData.ResourceCarry != null)
            {
                if (BuildingData.ResourceCarry.Crystal > 0)
                {
                    // Example: a hit of 50 on 200 health with 1000 Crystal carried gives 250,
                    // capped by the room left between ResourceLoad and the Crystal already loaded.
                    // A killing blow equal to Health takes everything that fits.
                    long toAdd = CalculateSteal(amount, Health,
                        BuildingData.ResourceCarry.Crystal,
                        map.ArmyLoad.ResourceLoad - map.ArmyLoad.Crystal);

                    if (toAdd > 0)
                    {
                        map.ArmyLoad.Crystal += toAdd;
                        _SetProperty<long>(MessageFactory.LookupString(1648915867),
                            ref BuildingData.ResourceCarry.Crystal,
                            BuildingData.ResourceCarry.Crystal - toAdd);
                    }
                }

                if (BuildingData.ResourceCarry.Mithril > 0)
                {
                    long toAdd = CalculateSteal(amount, Health,
                        BuildingData.ResourceCarry.Mithril,
                        map.ArmyLoad.ResourceLoad - map.ArmyLoad.Mithril);

                    if (toAdd > 0)
                    {
                        map.ArmyLoad.Mithril += toAdd;
                        _SetProperty<long>(MessageFactory.LookupString(1648915853),
                            ref BuildingData.ResourceCarry.Mithril,
                            BuildingData.ResourceCarry.Mithril - toAdd);
                    }
                }

                if (BuildingData.ResourceCarry.Gold > 0)
                {
                    // Gold is capped against GoldLoad. Crystal and Mithril are each capped against
                    // ResourceLoad minus their own loaded amount.
                    long toAdd = CalculateSteal(amount, Health,
                        BuildingData.ResourceCarry.Gold,
                        map.ArmyLoad.GoldLoad - map.ArmyLoad.Gold);

                    if (toAdd > 0)
                    {
                        map.ArmyLoad.Gold += toAdd;
                        _SetProperty<long>(MessageFactory.LookupString(1648915903),
                            ref BuildingData.ResourceCarry.Gold,
                            BuildingData.ResourceCarry.Gold - toAdd);
                    }
                }
            }

            _SetProperty<Fix64>(MessageFactory.LookupString(1648947209), ref currentHealth, currentHealth - amount);
            if (currentHealth <= Fix64.Zero)
            {
                // The dead shield is tried only when this death would end the group: either
                // perUnitHealth is used up or this is the last member. If it activates, the unit
                // survives at 1 health and the rest of the damage is discarded.
                if (perUnitHealth <= Fix64.Zero || aliveCount <= 1)
                {
                    if (UseDeadShield() && IsShielded)
                    {
                        currentHealth = Fix64.One;
                        perUnitHealth = Fix64.One;
                        return;
                    }
                }

                float toHonor = 0f;

                // Troops are worth their definition's power times the ratio. Only side-2 buildings
                // are worth honor, taken from their defense honor when the definition is a
                // defense.
                if (!StatHelper.IsBuilding(this))
                {
                    toHonor = map.Query(StatHelper.ToTroopType(UnitType), UnitLevel, UnitTag).Power * map.AttackerPowerToHonorRatio;
                }
                else if (UnitTag == 2)
                {
                    BuildingDefinition definition = map.QueryBuilding(UnitType, UnitLevel, UnitTag);
                    if (definition != null)
                    {
                        if (definition.IsDefense)
                        {
                            toHonor = definition.DefenseHonor * map.AttackerPowerToHonorRatio;
                        }
                        // Destroying a side-2 building whose definition has Kind 3 zeroes and
                        // reschedules every ArmyUnit on side 2, this one included.
                        if (definition.Kind == 3)
                        {
                            Dictionary<int, IUnitRecord> allArmyUnits = map.Engine.GetUnits(2);
                            foreach (IUnitRecord obj in allArmyUnits.Values)
                            {
                                ArmyUnit unit = obj as ArmyUnit;
                                if (unit != null)
                                {
                                    unit._SetProperty<int>(MessageFactory.LookupString(1648974844), ref unit.aliveCount, 0);
                                    unit._SetProperty<Fix64>(MessageFactory.LookupString(1648947209), ref unit.currentHealth, (Fix64)0);
                                    unit.lastUpdate = map.Engine.CurrentTick();
                                    map.Engine.Reschedule(unit);
                                }
                            }
                        }
                    }
                }

                // A non-final death removes one member and brings the next one forward at
                // perUnitHealth, then the loop continues with any spill. Honor is added only for
                // losses on side 2.
                if (aliveCount > 1 && perUnitHealth > Fix64.Zero)
                {
                    if (UnitTag == 2)
                    {
                        map.ArmyLoad.Honor += toHonor;
                    }

                    _SetProperty<int>(MessageFactory.LookupString(1648974844), ref aliveCount, aliveCount - 1);
                    _SetProperty<Fix64>(MessageFactory.LookupString(1648947209), ref currentHealth, perUnitHealth);
                }
                else
                {
                    // Final death: honor is multiplied by the members still counted, since all of
                    // them die together. lastUpdate is stamped and the engine reschedules the
                    // unit, and the loop ends.
                    if (UnitTag == 2)
                    {
                        map.ArmyLoad.Honor += toHonor * aliveCount;
                    }

                    _SetProperty<int>(MessageFactory.LookupString(1648974844), ref aliveCount, 0);
                    _SetProperty<Fix64>(MessageFactory.LookupString(1648947209), ref currentHealth, (Fix64)0);

                    lastUpdate = map.Engine.CurrentTick();
                    map.Engine.Reschedule(this);

                    remained = Fix64.Zero;
                }
            }
            amount = remained;
        }
    }

    private long CalculateSteal(Fix64 amount, Fix64 health, long capacity, long loadLeft)
    {
        // Worked as (amount / health) × capacity, truncated and clamped to [0, loadLeft]. A full
        // load, where loadLeft is zero or negative, yields 0.
        return Math.Max(0L, Math.Min(loadLeft, (long)(amount / health * (Fix64)capacity)));
    }

    public void Unsubscribe()
    {
    }

    public Fix64Point Position
    {
        get { return _Position; }
    }
    public int UnitID
    {
        get { return unitIdentifier; }
    }
    public int UnitTag
    {
        get { return ownerTag; }
    }
    public long UpdateTime
    {
        get { return lastUpdate; }
    }
    public bool IsViewAware
    {
        get { return true; }
    }
    public int Hash
    {
        get
        {
            // Combines the ten fields that make up this unit's simulation state into one value.
            // Any field not listed here cannot change the result.
            object[] values = new object[10];
            values[0] = lastUpdate;
            values[1] = unitIdentifier;
            values[2] = ownerTag;
            values[3] = typeId;
            values[4] = currentAction;
            values[5] = _Position;
            values[6] = currentHealth;
            values[7] = lastIdleTime;
            values[8] = _BuildingData != null ? _BuildingData.Hash : 0;
            values[9] = targetEntity != null ? targetEntity.Position : default(Fix64Point);
            return DimensionHelper.Combine(values);
        }
    }

    public void Stamp(long time)
    {
        suspended = false;
    }

    public void Reset(long time)
    {
        // Suspends the unit and drops any path request in flight. Stamp resumes it, but the
        // cancelled path is not restored.
        suspended = true;
        CancelPendingMove();
    }

    public void Refresh(long time)
    {
        // Only walking units move between decisions. Idle and attacking units are driven entirely
        // by SetUpdateTime.
        switch (currentAction)
        {
            case UnitAction.Idle:
                break;
            case UnitAction.Walk:
                MoveTowardTarget(time);
                break;
            case UnitAction.Attack:
                break;
        }
    }

    public void SetUpdateTime(long time)
    {
        // Dead units take no decisions, and their lastUpdate is left as it was.
        if (currentHealth > Fix64.Zero)
        {
            // By default the next decision comes one tick later. Firing an attack pushes it to the
            // end of the cooldown instead.
            lastUpdate = time + map.Engine.TickLength();

            // Units with tag 4 get a schedule and nothing else: no path polling, shield refresh or
            // actions.
            if (ownerTag == 4)
            {
                return;
            }

            if (refreshIdleAction != null)
            {
                map.PollPath(refreshIdleAction);
            }
            RefreshHasShield();

            // Checked again after the poll, because ReportMovement clears the handle through
            // ResumePath when it runs.
            if (refreshIdleAction == null)
            {
                switch (currentAction)
                {
                    case UnitAction.Idle:
                        {
                            // Attack-capable units that are not upgrading first try the opponent
                            // they were walking toward, and clear it whether or not the attack
                            // starts. Zero-power units with stationed troops pick a nearby target,
                            // so the Attack branch can later deploy troops toward it.
                            if (ArmyAttackInfo.Power > Fix64.Zero)
                            {
                                if (!upgrading)
                                {
                                    if (Opponent != null)
                                    {
                                        if (CanAttackUnit(Opponent) && Opponent.Health > Fix64.Zero)
                                            StartAttack(Opponent, time);
                                        Opponent = null;
                                    }
                                    else
                                    {
                                        TryEngage(time);
                                    }
                                }
                            }
                            else if (stationedUnitsCount > 0)
                            {
                                TryAttackNearby(time);
                            }
                        }
                        break;
                    case UnitAction.Walk:
                        {
                            // Decisions happen only while the unit stands on an open cell.
                            // Otherwise it keeps walking.
                            if (IsCellOpen(Position))
                            {
                                if (Opponent != null)
                                {
                                    // An opponent that moved 2 or more from its recorded spot,
                                    // died or became invincible is dropped, and the unit tries to
                                    // engage again, falling back to Idle.
                                    if (!IsOpponentInRange())
                                    {
                                        Opponent = null;
                                        if (!TryEngage(time))
                                            SetIdle();
                                    }
                                    else if (CanAttackUnit(Opponent))
                                    {
                                        StartAttack(Opponent, time);
                                        Opponent = null;
                                    }
                                }
                                else if (!TryAttackNearby(time) && unitInfo.MoveSpeed > 0)
                                {
                                    TryAcquireTargets(time);
                                }
                            }
                        }
                        break;
                    case UnitAction.Attack:
                        {
                            // Suicide units and camps pass even when their target is a position
                            // node, which IsTargetAttackable would reject.
                            if (unitInfo.IsSuicide || _IsAttackerArmyCamp || IsTargetAttackable())
                            {
                                // Example: with Cooldown 1000 and the last shot at 5000, the next
                                // shot fires at the first decision at or after 6000.
                                if (lastIdleTime + ArmyAttackInfo.Cooldown <= time)
                                {
                                    lastIdleTime = time;
                                    lastUpdate = time + ArmyAttackInfo.Cooldown;

                                    if (ArmyAttackInfo.Power > Fix64.Zero)
                                    {
                                        IPositioned target = targetEntity;
                                        // Type 2 aims at a snapshot of the target's current
                                        // position, while types 5 and 6 aim at the unit's own
                                        // position. Every other type follows the target entity.
                                        switch (ArmyAttackInfo.AttackType)
                                        {
                                            case 2:
                                            {
                                                target = new MapPositionNode(targetEntity.Position);
                                            }
                                            break;
                                            case 5:
                                            {
                                                target = new MapPositionNode(Position);
                                            }
                                            break;
                                            case 6:
                                            {
                                                target = new MapPositionNode(Position);
                                            }
                                            break;
                                            default:
                                            {
                                                target = targetEntity;
                                            }
                                            break;
                                        }
                                        // A negative bullet index means the projectile level from
                                        // the view info is used.
                                        int bulletIndex = ArmyAttackInfo.BulletInfoIndex < 0
                                            ? viewInfo.ProjectileLevel
                                            : ArmyAttackInfo.BulletInfoIndex;
                                        StatusUpdated.Invoke(this,
                                            ActionFactory.CreateAttack(
                                                map,
                                                ownerTag,
                                                unitInfo,
                                                ArmyAttackInfo,
                                                map.QueryProjectile(bulletIndex),
                                                this,
                                                target,
                                                AliveUnitAmount,
                                                time
                                            )
                                        );
                                        // Rotates the attack only after this shot has been built,
                                        // so the shot uses the attack that was current.
                                        MoveToNextAttackIfNeeded();

                                        // After firing, a suicide troop is zeroed at once and its
                                        // schedule set to this time. Suicide buildings keep their
                                        // health and count.
                                        if (unitInfo.IsSuicide)
                                        {
                                            lastUpdate = time;
                                            if (!StatHelper.IsBuilding(this))
                                            {
                                                _SetProperty<int>(MessageFactory.LookupString(1648974844), ref aliveCount, 0);
                                                _SetProperty<Fix64>(MessageFactory.LookupString(1648947209), ref currentHealth, (Fix64)0);
                                            }
                                        }
                                    }
                                    else if (stationedUnitsCount <= 0 || !TryDeployStationedTroops())
                                    {
                                        SetIdle();
                                    }
                                }
                            }
                            else
                            {
                                SetIdle();
                            }
                        }
                        break;
                }
            }
        }
    }

    public bool Refresh(long time, string payload)
    {
        // Returns true only when the command was applied. Slot 0 moves to (state.Defense,
        // state.Health) as x and y, slot 1 attacks unit state.Row, and slot 3 replaces the
        // stationed troops. Any other slot is ignored.
        bool handled = false;
        ArmyState state = DataSerializer.Deserialize<ArmyState>(payload);
        if (state != null)
        {
            switch (state.Slot)
            {
                case 0:
                    if (unitInfo.MoveSpeed > 0)
                    {
                        RequestPath(state.Defense, state.Health, null, time);
                        handled = true;
                    }
                    // Slots 0 and 1 reschedule one tick ahead even when the command is not
                    // applied.
                    lastUpdate = time + map.Engine.TickLength();
                    break;
                case 1:
                    if (ArmyAttackInfo.Power > Fix64.Zero)
                    {
                        AttackUnitById(state.Row, time);
                        handled = true;
                    }
                    lastUpdate = time + map.Engine.TickLength();
                    break;
                case 3:
                    if (ArmyUnitInfo.IsArmyStation)
                    {
                        members = state.Troops;
                        stationedUnitsCount = 0;
                        // The troop array itself is kept, so later deployments lower the Amount
                        // values on the deserialized Troop objects.
                        foreach (Troop troop in members)
                        {
                            stationedUnitsCount += troop.Amount;
                        }
                        RefreshHonor();
                        lastUpdate = time + map.Engine.TickLength();
                        handled = true;
                    }
                    break;
            }
        }
        return handled;
    }

    public int CompareTo(IUnitRecord other)
    {
        // Earlier update times come first, and UnitID breaks ties, giving a fixed processing order
        // for units due at the same time.
        if (UpdateTime != other.UpdateTime)
        {
            return UpdateTime.CompareTo(other.UpdateTime);
        }
        return UnitID.CompareTo(other.UnitID);
    }

    protected override void _DisposeInternal()
    {
        // The event is disposed before the base cleanup so that no handler is called during or
        // after it.
        StatusUpdated.Dispose();
        base._DisposeInternal();
    }

    protected void RefreshHonor()
    {
        // Troops always get 0. A station holding troops is worth the sum of Amount × power × ratio
        // over its members. Any other building is worth its defense honor, or 0 when it is not a
        // defense.
        float honor = 0f;
        if (StatHelper.IsBuilding(this))
        {
            if (ArmyUnitInfo.IsArmyStation && members != null)
            {
                for (int i = 0; i < members.Length; i++)
                {
                    if (members[i] != null)
                    {
                        honor += members[i].Amount
                            * map.Query(members[i].Type, members[i].Level, UnitTag).Power
                            * map.AttackerPowerToHonorRatio;
                    }
                }
            }
            else
            {
                BuildingDefinition info = map.QueryBuilding(UnitType, UnitLevel, UnitTag);
                if (info.IsDefense)
                {
                    honor = info.DefenseHonor * map.AttackerPowerToHonorRatio;
                }
            }
        }
        _SetProperty<float>(MessageFactory.LookupString(1648915951), ref honorValue, honor);
    }

    protected bool TryEngage(long time)
    {
        // Tries three things in order: attack something already in reach, then walk toward the
        // nearest target, then walk to a random spot. The last two apply only to mobile units.
        bool didFind = TryAttackNearby(time);
        if (!didFind && unitInfo.MoveSpeed > 0)
        {
            didFind = TryAcquireTargets(time);
            if (!didFind)
            {
                didFind = TryDeployToRandomSpot(time);
            }
        }
        return didFind;
    }

    protected void MoveToNextWaypoint(long time)
    {
        if (_TargetPositionsWithinRange != null && _TargetPositionsWithinRange.Count > 0)
        {
            // Waypoints are popped from the front. Each one becomes a position-node target, and
            // the unit switches to Walk.
            Fix64Point toMove = _TargetPositionsWithinRange[0];
            _TargetPositionsWithinRange.RemoveAt(0);
            _SetProperty<UnitAction>(MessageFactory.LookupString(1648895502), ref currentAction, UnitAction.Walk);
            _SetProperty<IPositioned>(MessageFactory.LookupString(1648973414), ref targetEntity, new MapPositionNode(toMove));
            UpdateArrivalTime();
        }
        else
        {
            SetIdle();
        }
    }

    protected void MoveTowardTarget(long time)
    {
        if (unitInfo.MoveSpeed > 0 && Target != null)
        {
            bool isDone = true;
            // Converts the distance into time units at a speed of MoveSpeed cells per 1000 time
            // units. closeness is the fraction of the distance covered in one tick.
            Fix64 remainedTime = (Fix64)1000 * Fix64Point.Distance(Position, Target.Position);

            if (remainedTime > Fix64.Zero)
            {
                // Example: distance 5, MoveSpeed 2 and a tick length of 100 give 5000 and 200/5000
                // = 0.04, so the unit advances 0.2 cells this tick.
                Fix64 closeness = (Fix64)unitInfo.MoveSpeed * (Fix64)map.Engine.TickLength() / remainedTime;
                if (closeness < Fix64.One)
                {
                    _SetProperty<Fix64Point>(MessageFactory.LookupString(1648915974), ref _Position, Fix64Point.Lerp(Position, Target.Position, closeness));
                    isDone = false;
                }
            }
            // When one tick would reach or overshoot the waypoint, or the distance is zero, the
            // unit snaps onto it and starts the next one.
            if (isDone)
            {
                _SetProperty<Fix64Point>(MessageFactory.LookupString(1648915974), ref _Position, Target.Position);
                MoveToNextWaypoint(time);
            }
        }
    }

    protected void UpdateArrivalTime()
    {
        if (unitInfo.MoveSpeed > 0 && Target != null)
        {
            // Example: distance 5 at speed 2 gives 2.5 seconds, rounded up to a tenth, plus 0.1,
            // which is now + 2.6. Distance 1 at speed 3 gives ceiling(3.33)/10 = 0.4.
            _SetProperty<float>(MessageFactory.LookupString(1648974738), ref arrivalDeadline, ServerClock.GetSecondsSinceStart()
                               + 0.1f
                               + (float)Fix64.Ceiling(Fix64Point.Distance(Position, Target.Position) / (Fix64)unitInfo.MoveSpeed * (Fix64)10) / 10f);
        }
    }

    protected bool IsTargetAttackable()
    {
        bool isValid = false;
        if (targetEntity != null)
        {
            // Targets that are only positions, such as those used for ground or suicide attacks,
            // are not battle units and always fail this check.
            IBattleUnit unit = targetEntity as IBattleUnit;
            if (unit != null)
            {
                isValid = !unit.IsInvincible && unit.Health > Fix64.Zero && CanAttackUnit(unit);
            }
        }
        return isValid;
    }

    protected bool IsOpponentInRange()
    {
        bool isValid = false;
        if (opponent != null)
        {
            // Despite its name, this checks that the opponent is alive, not invincible and has
            // moved less than 2 from where it stood when chosen. The attacker's own distance plays
            // no part.
            isValid = !opponent.IsInvincible && (opponent.Health > Fix64.Zero
                && Fix64Point.Distance(((IPositioned)opponent).Position, opponentPosition) < (Fix64)2);
        }
        return isValid;
    }

    protected bool CanAttackUnit(IBattleUnit target)
    {
        // The reach is the attack range plus 0.25, tested as a circle against the target's square
        // footprint. The footprint is centred on the target's truncated integer cell.
        Fix64Circle circle = new Fix64Circle
        {
            Center = Position,
            Radius = (Fix64)ArmyAttackInfo.Range + (Fix64)0.25f
        };
        Fix64Rect rect = new Fix64Rect
        {
            Center = new Fix64Point((int)((IPositioned)target).Position.X, (int)((IPositioned)target).Position.Y),
            Width = (Fix64)target.ArmyUnitInfo.TileSize,
            Height = (Fix64)target.ArmyUnitInfo.TileSize
        };

        return circle.IntersectWith(rect);
    }

    protected Fix64Point FindAttackPosition(IPositioned attacker, IBattleUnit target)
    {
        Fix64Point result;
        int i;
        // Chooses a cell on the border of the target's footprint on the side facing the attacker,
        // with a random offset along that edge. The number of random draws depends on which region
        // the attacker is in.
        int tileSize = target.ArmyUnitInfo.TileSize;
        Fix64Rect rect = new Fix64Rect
        {
            Center = ((IPositioned)target).Position,
            Width = (Fix64)tileSize,
            Height = (Fix64)tileSize
        };

        result = new Fix64Point(rect.Left, rect.Top);
        if (attacker.Position.X < rect.Left)
        {
            if (attacker.Position.Y < rect.Bottom)
            {
                if (map.Engine.NextRandom() % 2 == 0)
                {
                    result = new Fix64Point(rect.Left, rect.Bottom + (Fix64)(map.Engine.NextRandom() % tileSize));
                }
                else
                {
                    result = new Fix64Point(rect.Left + (Fix64)(map.Engine.NextRandom() % tileSize), rect.Bottom);
                }
            }
            else
            {
                if (attacker.Position.Y < rect.Top)
                {
                    result = new Fix64Point(rect.Left, rect.Bottom + (Fix64)(map.Engine.NextRandom() % tileSize));
                }
                else
                {
                    if (map.Engine.NextRandom() % 2 == 0)
                    {
                        result = new Fix64Point(rect.Left, rect.Bottom + (Fix64)(map.Engine.NextRandom() % tileSize));
                    }
                    else
                    {
                        result = new Fix64Point(rect.Left + (Fix64)(map.Engine.NextRandom() % tileSize), rect.Top);
                    }
                }
            }
        }
        else if (attacker.Position.X < rect.Right)
        {
            if (attacker.Position.Y < rect.Bottom)
            {
                result = new Fix64Point(rect.Left + (Fix64)(map.Engine.NextRandom() % tileSize), rect.Bottom);
            }
            else
            {
                if (attacker.Position.Y > rect.Top)
                {
                    result = new Fix64Point(rect.Left + (Fix64)(map.Engine.NextRandom() % tileSize), rect.Top);
                }
            }
        }
        else
        {
            if (attacker.Position.Y < rect.Bottom)
            {
                if (map.Engine.NextRandom() % 2 == 0)
                {
                    result = new Fix64Point(rect.Right, rect.Bottom + (Fix64)(map.Engine.NextRandom() % tileSize));
                }
                else
                {
                    result = new Fix64Point(rect.Left + (Fix64)(map.Engine.NextRandom() % tileSize), rect.Bottom);
                }
            }
            else
            {
                if (attacker.Position.Y < rect.Top)
                {
                    result = new Fix64Point(rect.Right, rect.Bottom + (Fix64)(map.Engine.NextRandom() % tileSize));
                }
                else
                {
                    if (map.Engine.NextRandom() % 2 == 0)
                    {
                        result = new Fix64Point(rect.Right, rect.Bottom + (Fix64)(map.Engine.NextRandom() % tileSize));
                    }
                    else
                    {
                        result = new Fix64Point(rect.Left + (Fix64)(map.Engine.NextRandom() % tileSize), rect.Top);
                    }
                }
            }
        }

        // If the chosen cell is blocked, the edges are scanned from offset 0 upward, left, right,
        // bottom and then top, stopping at the first open cell.
        if (!IsCellOpen(result))
        {
            for (i = 0; i < tileSize; i++)
            {
                result = new Fix64Point(rect.Left, rect.Bottom + (Fix64)i);
                if (IsCellOpen(result))
                    break;
                result = new Fix64Point(rect.Right, rect.Bottom + (Fix64)i);
                if (IsCellOpen(result))
                    break;
                result = new Fix64Point(rect.Left + (Fix64)i, rect.Bottom);
                if (IsCellOpen(result))
                    break;
                result = new Fix64Point(rect.Left + (Fix64)i, rect.Top);
                if (IsCellOpen(result))
                    break;
            }
        }

        // If nothing is open, the result is the target's own centre, so the path request still has
        // a destination.
        if (!IsCellOpen(result))
        {
            result = ((IPositioned)target).Position;
        }
        return result;
    }

    protected void SetIdle()
    {
        _SetProperty<UnitAction>(MessageFactory.LookupString(1648895502), ref currentAction, UnitAction.Idle);
    }

    protected bool TryDeployStationedTroops()
    {
        bool deployed = false;

        // Troops are deployed only while this side is below the battlefield unit cap.
        if (members != null && members.Length > 0 && stationedUnitsCount > 0 && map.Find(UnitTag) < map.MaxUnitsOnBattleField)
        {
            // Starts from a random slot and walks forward with wrap-around to the first slot that
            // still holds troops.
            int startIndex = map.Engine.NextRandom() % this.members.Length;
            for (int i = 0; i < this.members.Length; i++)
            {
                if (this.members[(startIndex + i) % this.members.Length].Amount > 0)
                {
                    startIndex = ((startIndex + i) % this.members.Length);
                    break;
                }
            }

            if (this.members[startIndex].Amount > 0)
            {
                GridCell info = map.Query(this.members[startIndex].Type, this.members[startIndex].Level, ownerTag);

                // Deploys a batch sized as the capacity from map.Resolve divided by the unit
                // space, at least 1 and at most what the slot holds. Example: capacity 20 and
                // space 5 give 4, reduced to 3 if only 3 remain.
                int amount = (int)Math.Min((long)Math.Max(1, map.Resolve(ownerTag) / info.UnitSpace), this.members[startIndex].Amount);

                this.members[startIndex].Amount -= amount;
                this.stationedUnitsCount -= amount;

                // The spawn point lies on this building's border, on the side facing the current
                // target.
                Fix64Point point = FindAttackPosition(targetEntity, this);
                map.Query(this.members[startIndex].Type, this.members[startIndex].Level, amount, (int)point.X, (int)point.Y, UnitTag);

                deployed = true;
            }
        }

        return deployed;
    }

    protected IBattleUnit PickRandomTarget(List<IBattleUnit> targetCandidates)
    {
        // The sort changes the caller's list. The pick is then random among the first 16
        // candidates, so with 40 candidates only the 16 that sort lowest can be chosen.
        targetCandidates.Sort(CompareTargets);
        int rangeSize = Math.Min(targetCandidates.Count, 16);
        return targetCandidates[map.Engine.NextRandom() % rangeSize];
    }

    protected bool TryAttackNearby(long time)
    {
        List<IBattleUnit> candidateList = null;
        if (_IsAttackerArmyCamp)
        {
            // Camps take every enemy unit of the target type with radius -1 and skip the health,
            // invincibility and reach filters that other units apply below.
            candidateList = map.Find(MirrorSide(ownerTag), ArmyAttackInfo.TargetType, Position, (Fix64)(-1));
        }
        else
        {
            candidateList = new List<IBattleUnit>();
            List<IBattleUnit> unsortedList = map.Find(MirrorSide(ownerTag), ArmyAttackInfo.TargetType, Position, (Fix64)ArmyAttackInfo.Range);
            foreach (IBattleUnit entity in unsortedList)
            {
                if (CanAttackUnit(entity) && entity.Health > Fix64.Zero && !entity.IsInvincible)
                {
                    candidateList.Add(entity);
                }
            }
        }
        bool result = false;
        if (candidateList.Count > 0)
        {
            StartAttack(PickRandomTarget(candidateList), time);
            result = true;
        }
        return result;
    }

    protected bool ShouldSkipTarget(IBattleUnit opponent)
    {
        return false;
    }

    protected bool IsTargetValid(IBattleUnit target)
    {
        // Buildings are valid wherever they stand. Troops are valid only when they stand on an
        // open cell.
        return StatHelper.IsBuilding(target) || IsCellOpen(((IPositioned)target).Position);
    }

    protected bool IsCellOpen(Fix64Point point)
    {
        // Map coordinates are shifted by the view offset to index the defender grid.
        return map.DefenderGrid.GetCell((int)point.X + map.ViewOffsetX, (int)point.Y + map.ViewOffsetY);
    }

    protected Fix64 AddNearestCandidate(List<IBattleUnit> candidates, Fix64 nearest, IBattleUnit unit, Fix64 distance)
    {
        // Together with the caller's distance < nearest + 1 check, this keeps every candidate
        // within 1 of the closest. Example distances 5, 3.5, 4.2, 6: the 5 is pruned when 3.5
        // arrives, 4.2 is kept and 6 is never added.
        candidates.Add(unit);
        if (distance < nearest)
        {
            nearest = distance;
            int i = 0;
            while (i < candidates.Count)
            {
                distance = Fix64Point.Distance(Position, ((IPositioned)candidates[i]).Position);
                if (distance > nearest + (Fix64)1)
                {
                    candidates.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }
        return nearest;
    }

    protected bool TryAcquireTargets(long time)
    {
        List<IBattleUnit> candidates = null;
        // Global searches every enemy unit of the target type. Zone searches this side's area
        // widened by its margin. Any other strategy finds nothing.
        switch (Strategy)
        {
            case TargetStrategy.Global:
            {
                candidates = map.Find(MirrorSide(ownerTag), ArmyAttackInfo.TargetType, Position, (Fix64)(-1));
            }
            break;
            case TargetStrategy.Zone:
            {
                Fix64Rect area = map.QueryArea(UnitTag);
                Fix64Rect searchArea = new Fix64Rect
                {
                    Center = area.Center,
                    Width = area.Width + (Fix64)map.QueryMargin(UnitTag),
                    Height = area.Height + (Fix64)map.QueryMargin(UnitTag)
                };
                candidates = map.Query(MirrorSide(ownerTag), ArmyAttackInfo.TargetType, searchArea);
            }
            break;
        }
        return candidates != null && TryAttackFromList(time, candidates);
    }

    protected bool TryAttackFromList(long time, List<IBattleUnit> units)
    {
        List<IBattleUnit> nearest = new List<IBattleUnit>();
        Fix64 nearestDistance = Fix64.MaxValue;
        bool foundPreferred = false;
        foreach (IBattleUnit unit in units)
        {
            if (unit.Health > Fix64.Zero && !unit.IsInvincible && IsTargetValid(unit))
            {
                Fix64 distance = Fix64Point.Distance(Position, ((IPositioned)unit).Position);
                bool preferred = ShouldSkipTarget(unit);
                if (preferred)
                {
                    if (foundPreferred)
                    {
                        if (distance < nearestDistance + (Fix64)1)
                        {
                            nearestDistance = AddNearestCandidate(nearest, nearestDistance, unit, distance);
                        }
                    }
                    else
                    {
                        foundPreferred = true;
                        nearestDistance = Fix64.MaxValue;
                        nearest.Clear();
                        nearestDistance = AddNearestCandidate(nearest, nearestDistance, unit, distance);
                    }
                }
                else if (!foundPreferred && distance < nearestDistance + (Fix64)1)
                {
                    nearestDistance = AddNearestCandidate(nearest, nearestDistance, unit, distance);
                }
            }
        }
        bool result = false;
        if (nearest.Count > 0)
        {
            // This walks toward the chosen target instead of attacking it; the attack starts once
            // a later decision finds it in reach.
            EngageOpponent(PickRandomTarget(nearest), time);
            result = true;
        }
        return result;
    }

    protected bool TryDeployToRandomSpot(long time)
    {
        // Tries up to three random destinations on open cells. Zone picks are offset from the area
        // centre by up to half its width and height, converted to grid coordinates and clamped to
        // [0, grid size].
        int attempts = 3;
        bool moving = false;
        while (!moving && attempts-- > 0)
        {
            int randomX = (int)Position.X;
            int randomY = (int)Position.Y;
            switch (Strategy)
            {
                case TargetStrategy.Global:
                {
                    randomX = map.Engine.NextRandom() % map.DefenderGrid.GetWidth();
                    randomY = map.Engine.NextRandom() % map.DefenderGrid.GetHeight();
                }
                break;
                case TargetStrategy.Zone:
                {
                    Fix64Rect boundary = map.QueryArea(UnitTag);
                    randomX = (int)(boundary.Center.X +
                                    (Fix64)(map.Engine.NextRandom() % 2000 - 1000) *
                                    boundary.Width / (Fix64)2000 +
                                    (Fix64)map.ViewOffsetX);
                    randomY = (int)(boundary.Center.Y +
                                    (Fix64)(map.Engine.NextRandom() % 2000 - 1000) *
                                    boundary.Height / (Fix64)2000 +
                                    (Fix64)map.ViewOffsetY);
                    randomX = Math.Max(0, Math.Min(randomX, map.DefenderGrid.GetWidth()));
                    randomY = Math.Max(0, Math.Min(randomY, map.DefenderGrid.GetHeight()));
                }
                break;
            }

            if (map.DefenderGrid.GetCell(randomX, randomY))
            {
                // The grid coordinates are converted back to map coordinates before the path is
                // requested.
                MoveToGridCell(randomX - map.ViewOffsetX, randomY - map.ViewOffsetY, time);
                moving = true;
            }
        }

        if (!moving)
        {
            // Fallback: walk toward a random building carrying this unit's own tag. The move
            // reports success only when such a building exists.
            Dictionary<int, IUnitRecord> records = map.Engine.GetUnits(ownerTag);
            List<IBattleUnit> buildings = new List<IBattleUnit>();
            foreach (IUnitRecord record in records.Values)
            {
                IBattleUnit unit = record as IBattleUnit;
                if (unit != null && StatHelper.IsBuilding(unit))
                {
                    buildings.Add(unit);
                }
            }
            if (buildings.Count > 0)
            {
                MoveToAttackPosition(buildings[map.Engine.NextRandom() % buildings.Count], time);
                moving = true;
            }
        }
        return moving;
    }

    protected void AttackUnitById(int unitId, long time)
    {
        IBattleUnit unit = map.Engine.FindUnit(unitId) as IBattleUnit;
        // A target that is dead, invincible or missing is ignored. A live target out of reach is
        // approached only by a mobile unit.
        if (unit != null && unit.Health > Fix64.Zero && !unit.IsInvincible)
        {
            if (CanAttackUnit(unit))
            {
                StartAttack(unit, time);
            }
            else if (unitInfo.MoveSpeed > 0)
            {
                EngageOpponent(unit, time);
            }
        }
    }

    protected void StartAttack(IBattleUnit target, long time)
    {
        // A suicide unit starts its cooldown clock now and targets its own position, so its first
        // shot comes one cooldown later.
        if (unitInfo.IsSuicide)
        {
            lastIdleTime = time;
        }
        IPositioned newTarget;
        if (unitInfo.IsSuicide)
        {
            newTarget = new MapPositionNode(Position);
        }
        else
        {
            newTarget = (IPositioned)target;
        }
        _SetProperty<IPositioned>(MessageFactory.LookupString(1648973414), ref targetEntity, newTarget);
        _SetProperty<UnitAction>(MessageFactory.LookupString(1648895502), ref currentAction, UnitAction.Attack);
    }

    protected void EngageOpponent(IBattleUnit target, long time)
    {
        Opponent = target;
        MoveToAttackPosition(target, time);
    }

    protected void MoveToAttackPosition(IBattleUnit target, long time)
    {
        Fix64Point point = FindAttackPosition(this, target);
        RequestPath((int)point.X, (int)point.Y, target, time);
    }

    protected void MoveToGridCell(int x, int y, long time)
    {
        Fix64Point point = new Fix64Point(x, y);
        RequestPath((int)point.X, (int)point.Y, null, time);
    }

    protected void RequestPath(int x, int y, IBattleUnit target, long time)
    {
        CancelPendingMove();
        // Any earlier request is cancelled first. The path is asked for from the unit's truncated
        // cell to (x, y) with a 1×1 footprint, the unit's step tile and this unit as listener. The
        // target parameter is not used.
        refreshIdleAction = map.Query((int)Position.X, (int)Position.Y, x, y, 1, 1, unitInfo.StepTile, (IMovementListener)this);
        // When the first poll reports failure, the unit goes Idle.
        if (!map.PollPath(refreshIdleAction))
        {
            SetIdle();
        }
    }

    protected void ResumePath(long time)
    {
        // The handle is cleared before walking so the next SetUpdateTime resumes making decisions.
        refreshIdleAction = null;

        MoveToNextWaypoint(time);
    }

    protected void CancelPendingMove()
    {
        if (refreshIdleAction != null)
        {
            // The field is cleared before the final poll, so a delivery that happens during that
            // poll reaches ReportMovement with no request pending and is dropped.
            object pending = refreshIdleAction;
            refreshIdleAction = null;
            map.PollPath(pending);
        }
    }

    private static int CompareTargets(IBattleUnit source, IBattleUnit target)
    {
        // Sorts ascending by attack range when both are ArmyUnits with different ranges, then by
        // health, then by UnitID. Random picks therefore favour short-range, weakened units.
        ArmyUnit first = source as ArmyUnit;
        ArmyUnit second = target as ArmyUnit;
        if (first != null && second != null && first.ArmyAttackInfo.Range != second.ArmyAttackInfo.Range)
        {
            return first.ArmyAttackInfo.Range.CompareTo(second.ArmyAttackInfo.Range);
        }
        if (source.Health != target.Health)
        {
            return source.Health.CompareTo(target.Health);
        }
        return (source as IUnitRecord).UnitID.CompareTo((target as IUnitRecord).UnitID);
    }
}
