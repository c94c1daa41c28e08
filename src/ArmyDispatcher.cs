/*
 * Keeps the live list of MobileUnit objects for one SlotInfo and reports additions and removals
 * through DataChanged as CollectionChangedEventArgs. Units come from three sources: the slot
 * callbacks registered in the constructor, deployment coroutines that spawn one unit every 0.2 s,
 * and a random wanderer spawn in OnUpdate. OnUpdate also removes and disposes units whose
 * UpdateState returns false. Building bubbles are rebuilt from the slot's buildings on
 * construction and each time IsEnabled turns true, and all units are dropped when it turns false.
 * LordRecord, in the same file, is a column-mapped record whose CopyFrom accepts only a newer
 * version of the same record.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mineria.Audio;
using Mineria.Data;
using Mineria.Utils;
using ServiceHub.Model;

public sealed class ArmyDispatcher : DisposableObject, IUpdatable
{
    /// <summary>
    /// Every unit currently alive; OnUpdate drives them, and GetAvailableTaskControl and
    /// GetAvailableSlot search them for idle helpers.
    /// </summary>
    private List<MobileUnit> _Citizen;

    private SlotInfo _instance;
    /// <summary>
    /// Reused buffers passed as NewItems and OldItems in events. Handlers must copy them rather
    /// than keep them, because they are cleared after use.
    /// </summary>
    private List<MobileUnit> _newItem;
    private List<MobileUnit> _oldItem;
    /// <summary>
    /// Number of live WanderingUnitBehaviour units, which caps wanderer spawning at five.
    /// </summary>
    private int _trumpetCount;
    private bool _isEnabled;
    private DisposableEvent DataChanged = new DisposableEvent();

    /// <summary>
    /// Subscribes to the slot's troop, state and building callbacks, then builds the initial
    /// bubbles. _instance must already be set at that point, because _ProcessDataClear reads
    /// _instance.Buildings.
    /// </summary>
    public ArmyDispatcher(SlotInfo instance)
    {
        _Citizen = new List<MobileUnit>();
        _newItem = new List<MobileUnit>();
        _oldItem = new List<MobileUnit>();

        _instance = instance;
        _instance.AddListener(new SlotInfo.TroopsHandler(OnSlotChanged));
        _instance.AddListener(new SlotInfo.StateHandler(OnSlotChanged));
        _instance.AddListener(new Callback<Building>(OnBuildingChanged));

        _isEnabled = true;
        _trumpetCount = 0;
        _ProcessDataClear();
    }

    /// <summary>
    /// Nine spawn points in three rows of three, used by WaitToShowTroop(Army); troop i takes entry
    /// i modulo 9.
    /// </summary>
    private static Point[] _cityLinePosRight = new Point[]
    {
        new Point {X = 14, Y = -56},
        new Point {X = 10, Y = -56},
        new Point {X = 12, Y = -56},
        new Point {X = 14, Y = -58},
        new Point {X = 10, Y = -58},
        new Point {X = 12, Y = -58},
        new Point {X = 14, Y = -60},
        new Point {X = 10, Y = -60},
        new Point {X = 12, Y = -60}
    };

    /// <summary>
    /// The same three-by-three layout as the right-hand set, at other coordinates.
    /// </summary>
    private static Point[] _cityLinePosLeft = new Point[]
    {
        new Point {X = -4, Y = 48},
        new Point {X = -8, Y = 48},
        new Point {X = -6, Y = 48},
        new Point {X = -4, Y = 50},
        new Point {X = -8, Y = 50},
        new Point {X = -6, Y = 50},
        new Point {X = -4, Y = 52},
        new Point {X = -8, Y = 52},
        new Point {X = -6, Y = 52}
    };

    public List<MobileUnit> Citizen
    {
        get { return _Citizen; }
    }

    /// <summary>
    /// Turning this off announces the current units as removed, then disposes and clears them.
    /// Turning it on rebuilds bubbles through _ProcessDataClear. Assigning the current value does
    /// nothing.
    /// </summary>
    public bool IsEnabled
    {
        get { return _isEnabled; }
        set
        {
            if (_isEnabled != value)
            {
                _isEnabled = value;
                if (!_isEnabled)
                {
                    if (_Citizen.Count > 0)
                    {
                        // OldItems is _Citizen itself, which DisposeItems empties as soon as the
                        // handlers return.
                        DataChanged.Invoke(this, new CollectionChangedEventArgs
                        {
                            Action = NotifyCollectionChangedAction.Remove,
                            OldItems = _Citizen,
                            NewItems = null,
                        });
                        DisposeItems(_Citizen);
                        // All wanderers are gone, so the count that caps SpawnWanderer starts
                        // again from zero.
                        _trumpetCount = 0;
                    }
                }
                else
                {
                    _ProcessDataClear();
                }
            }
        }
    }

    public void AddChangedHandler(EventHandler<CollectionChangedEventArgs> handler)
    {
        DataChanged.Register(handler);
    }

    public void RemoveChangedHandler(EventHandler<CollectionChangedEventArgs> handler)
    {
        DataChanged.Unregister(handler);
    }

    /// <summary>
    /// Creates one avatar with sound, tied to the first building of type 9. That building is null
    /// when the slot has none.
    /// </summary>
    public void Spawn(int avatarId, Point spawnPt, int bubbleId)
    {
        Building data = GetOutpost(9);
        CreateAvatar(avatarId, spawnPt, data, bubbleId);
    }
	
	public void StartDeployment(Army army)
	{
		UpdateManager.BeginCoroutine(WaitToShowTroop(army));
	}

    /// <summary>
    /// Per-frame step; it does nothing while disabled.
    /// </summary>
    public void OnUpdate()
    {
        if (IsEnabled)
        {
            // Empties leftovers so the list can serve as this pass's removal buffer.
            DisposeItems(_oldItem);
            int i = 0;
            // The index advances only when a unit stays. After RemoveAt the next unit moves into
            // slot i and is checked without being skipped. Example: for A, B, C where B finishes,
            // i goes 0, 1 (B removed, C now at 1), 1, then 2.
            while (i < _Citizen.Count)
            {
                if (_Citizen[i].UpdateState())
                {
                    i++;
                }
                else
                {
                    if (_Citizen[i] is WanderingUnitBehaviour)
                    {
                        // Keeps _trumpetCount equal to the number of live wanderers.
                        _trumpetCount--;
                    }
                    _oldItem.Add(_Citizen[i]);
                    _Citizen.RemoveAt(i);
                }
            }

            if (_oldItem.Count > 0)
            {
                DataChanged.Invoke(this, new CollectionChangedEventArgs
                {
                    Action = NotifyCollectionChangedAction.Remove,
                    OldItems = _oldItem,
                    NewItems = null,
                });
                // Units are disposed only after listeners have seen them in the event.
                DisposeItems(_oldItem);
            }

            // With int bounds, Range excludes 10. That gives a one-in-ten chance per update while
            // fewer than five wanderers are alive.
            if (UnityEngine.Random.Range(0, 10) == 0 && _trumpetCount < 5)
            {
                SpawnWanderer();
            }
        }
    }
	
	/// <summary>
	/// Picks one of the two point sets at random (Range(0, 2) yields 0 or 1) and spawns each troop
	/// with bubble id 8, waiting 0.2 s between troops. IsEnabled and IsDisposed are re-checked
	/// after each wait, so disabling or disposing stops the rest. Example: the twelfth troop (i =
	/// 11) stands at point 11 % 9 = 2.
	/// </summary>
	private IEnumerator WaitToShowTroop(Army army)
	{
		if (army.Troops != null && army.Troops.Length > 0)
		{
			var pointArray = _cityLinePosLeft;
			if (UnityEngine.Random.Range(0, 2) == 1)
			{
				pointArray = _cityLinePosRight;
			}

			for (var i = 0; i < army.Troops.Length && IsEnabled && !IsDisposed; ++i)
			{
				Spawn(army.Troops[i].Type, pointArray[(i % pointArray.Length)], 8);

				{
					WaitForSeconds _rvalue_0 = new WaitForSeconds(0.2f);
					yield return _rvalue_0;
				}
			}
		}
	}

    /// <summary>
    /// Rebuilds bubbles from the buildings. The first pass marks every type-56 and type-57 building
    /// as not working, so the free-source search inside the bubble methods can match them in the
    /// second pass. Buildings in state 0 or 2 get a blacksmith bubble. Working buildings get a
    /// resource bubble if they are type 7 or 17, and a blacksmith bubble if type 10. All of these
    /// use autoDestroy false.
    /// </summary>
    private void _ProcessDataClear()
    {
        if (_instance.Buildings != null)
        {
            long state;
            int i;
            long type;

            for (i = 0; i < _instance.Buildings.Count; ++i)
            {
                type = _instance.Buildings[i].BuildingTypeId;
                if (type == 56L || type == 57L)
                {
                    _instance.Buildings[i].IsWorking = false;
                }
            }

            for (i = 0; i < _instance.Buildings.Count; ++i)
            {
                state = _instance.Buildings[i].State;
                if (state == 0 || state == 2)
                {
                    ShowBlackSmithBubble(_instance.Buildings[i], false);
                }
                else if (_instance.Buildings[i].IsWorking)
                {
                    type = _instance.Buildings[i].BuildingTypeId;
                    switch (type)
                    {
                        case 17:
                        case 7:
                            {
                                ShowResourceBubble(_instance.Buildings[i], false);
                            }
                            break;

                        case 10:
                            {
                                ShowBlackSmithBubble(_instance.Buildings[i], false);
                            }
                            break;
                    }
                }
            }
        }
    }

    private void CreateAvatar(int avatarId, Point spawnPt, Building info, int bubbleId)
    {
        CreateAvatar(avatarId, spawnPt, info, bubbleId, true);
    }

    /// <summary>
    /// Builds a WanderingMover. Its ArmyViewInfo sound plays only when the sound is non-empty and
    /// playSound is true.
    /// </summary>
    private void CreateAvatar(int avatarId, Point spawnPt, Building info, int bubbleId, bool playSound)
    {
        WanderingMover data = new WanderingMover(_instance, avatarId, spawnPt, info, bubbleId);
        if (!string.IsNullOrEmpty(data.ArmyViewInfo.Sound) && playSound)
        {
            AudioManager.PlaySound(data.ArmyViewInfo.Sound);
        }
        _ProcessDataInsert(data);
    }

    /// <summary>
    /// Retargets an idle WorkTaskControl when one exists. Otherwise it creates a new one whose
    /// source is, in order of preference: the last non-working type-57 building, the first type-57
    /// building, the first type-0 building, or null if none of these exist.
    /// </summary>
    private void ShowResourceBubble(Building owner, bool autoDestroy)
    {
		var control = GetAvailableTaskControl();
		if (control != null)
		{
			control.SetTarget(owner);
		}
		else
		{
			Building troopData = null;
			// There is no break, so when several buildings match, the last one wins.
			for (int i = 0; i < _instance.Buildings.Count; ++i)
			{
				if (_instance.Buildings[i].BuildingTypeId == 57 && !_instance.Buildings[i].IsWorking)
				{
					troopData = _instance.Buildings[i];
				}
			}

			if (troopData == null)
			{
				troopData = GetOutpost(57);
				if (troopData == null)
				{
					troopData = GetOutpost(0);
				}
			}

			_ProcessDataInsert(new WorkTaskControl(_instance, troopData, owner, autoDestroy));
		}
    }

	/// <summary>
	/// Returns the first WorkTaskControl in list order whose IsAvailable is true, or null.
	/// </summary>
	private WorkTaskControl GetAvailableTaskControl()
	{
		WorkTaskControl resourceInfo = null;
		for (int i = 0; i < _Citizen.Count; ++i)
		{
			if (_Citizen[i] is WorkTaskControl)
			{
				var obj = _Citizen[i] as WorkTaskControl;
				if (obj.IsAvailable)
				{
					resourceInfo = obj;
					break;
				}
			}
		}
		return resourceInfo;
	}

    /// <summary>
    /// Uses the same selection as ShowResourceBubble, with BuildingSlot units and type-56
    /// buildings.
    /// </summary>
    private void ShowBlackSmithBubble(Building owner, bool autoDestroy)
    {
        BuildingSlot slot = GetAvailableSlot();
        if (slot != null)
        {
            slot.SetTarget(owner);
        }
        else
        {
            Building troopData = null;
            for (int i = 0; i < _instance.Buildings.Count; ++i)
            {
                if (_instance.Buildings[i].BuildingTypeId == 56 && !_instance.Buildings[i].IsWorking)
                {
                    troopData = _instance.Buildings[i];
                }
            }

            if (troopData == null)
            {
                troopData = GetOutpost(56);
                if (troopData == null)
                {
                    troopData = GetOutpost(0);
                }
            }

            _ProcessDataInsert(new BuildingSlot(_instance, troopData, owner, autoDestroy));
        }
    }

    /// <summary>
    /// Returns the first available BuildingSlot in list order, or null.
    /// </summary>
    private BuildingSlot GetAvailableSlot()
    {
        BuildingSlot resourceInfo = null;
        for (int i = 0; i < _Citizen.Count; ++i)
        {
            if (_Citizen[i] is BuildingSlot)
            {
                var obj = _Citizen[i] as BuildingSlot;
                if (obj.IsAvailable)
                {
                    resourceInfo = obj;
                    break;
                }
            }
        }
        return resourceInfo;
    }

    /// <summary>
    /// Does nothing when the slot has no troops. The count rises before the unit is inserted.
    /// Range(0, Length) never returns Length, so the index stays in bounds.
    /// </summary>
    private void SpawnWanderer()
    {
        if (_instance.Troops.Length > 0)
        {
            _trumpetCount += 1;
            int type = _instance.Troops[UnityEngine.Random.Range(0, _instance.Troops.Length)].Type;
            _ProcessDataInsert(new WanderingUnitBehaviour(_instance, type, GetOutpost(9)));
        }
    }

    /// <summary>
    /// Appends to _Citizen and announces only this unit through _newItem. That list is cleared on
    /// the next insert.
    /// </summary>
    private void _ProcessDataInsert(MobileUnit data)
    {
        _Citizen.Add(data);
        _newItem.Clear();
        _newItem.Add(data);
        DataChanged.Invoke(this, new CollectionChangedEventArgs
        {
            Action = NotifyCollectionChangedAction.Add,
            OldItems = null,
            NewItems = _newItem,
        });
    }

	/// <summary>
	/// Linear search that returns the first building whose BuildingTypeId equals Id, or null.
	/// </summary>
	private Building GetOutpost(int Id)
    {
		Building data = null;
        for (int i = 0; i < _instance.Buildings.Count; ++i)
        {
            if (_instance.Buildings[i].BuildingTypeId == Id)
            {
                data = _instance.Buildings[i];
                break;
            }
        }
        return data;
    }

    /// <summary>
    /// TroopsHandler callback; it starts the staggered spawn of the formation only while enabled.
    /// </summary>
    private void OnSlotChanged(Troop[] formation, Building owner)
    {
        if (IsEnabled)
        {
            UpdateManager.BeginCoroutine(WaitToShowTroop(formation, owner));
        }
    }

    /// <summary>
    /// Spawns nothing without a type-9 building, which serves as the avatars' info building.
    /// Creates one avatar per unit of each troop's Amount and skips zero or negative amounts. The
    /// total is capped by ConfigData.Current.ReferralBonusPoints, read again at every check. The
    /// first avatar stands at the owner's X and at Y minus half its TileSize; the rest use
    /// owner.FindSpawnPoint(). Example: amounts 2, 0, 3 with a cap of 4 spawn two of the first type
    /// and two of the third. Sound plays only while the owner is working.
    /// </summary>
    private IEnumerator WaitToShowTroop(Troop[] formation, Building owner)
    {
        Building citizenInfoCell = GetOutpost(9);

        if (citizenInfoCell != null)
        {
            bool left = true;
            int count = 0;
            Point newPosition;

            for (int i = 0; i < formation.Length && IsEnabled && !IsDisposed && count < ConfigData.Current.ReferralBonusPoints; ++i)
            {
                if ((formation[i].Amount <= 0))
                    continue;

                for (var j = 0; j < formation[i].Amount && IsEnabled && !IsDisposed && count < ConfigData.Current.ReferralBonusPoints; ++j)
                {
                    if (left)
                    {
                        newPosition = new Point() { X = owner.X, Y = owner.Y - owner.Info.Model.TileSize / 2 };
                    }
                    else
                    {
                        newPosition = owner.FindSpawnPoint();
                    }

                    CreateAvatar(formation[i].Type, newPosition, citizenInfoCell, 0, owner.IsWorking);

                    left = false;
                    count++;

                    {
                        WaitForSeconds _rvalue_1 = new WaitForSeconds(0.2f);
                        yield return _rvalue_1;
                    }
                }
            }
        }
    }

	/// <summary>
	/// StateHandler callback. A building whose new state is 0 or 2 gets a blacksmith bubble. These
	/// are the same states _ProcessDataClear checks, but here autoDestroy is true.
	/// </summary>
	private void OnSlotChanged(Building owner, long srcOutpostType, long dstOutpostType)
	{
		if (IsEnabled)
		{
			if (dstOutpostType == 0L || dstOutpostType == 2L)
			{
				ShowBlackSmithBubble(owner, true);
			}
		}
	}
	
	/// <summary>
	/// Only working buildings get a bubble: type 10 gets a blacksmith bubble and types 7 and 17 get
	/// a resource bubble, both with autoDestroy true.
	/// </summary>
	private void OnBuildingChanged(Building owner)
	{
		if (IsEnabled && owner.IsWorking)
		{
			long buildingType = owner.BuildingTypeId;
			if (buildingType == 10L)
			{
				ShowBlackSmithBubble(owner, true);
			}
			else if (buildingType == 7L || buildingType == 17L)
			{
				ShowResourceBubble(owner, true);
			}
		}
	}

    /// <summary>
    /// Disposes each unit, then empties the list while keeping the list object for reuse.
    /// </summary>
    private void DisposeItems(List<MobileUnit> items)
    {
        for (int i = 0; i < items.Count; ++i)
        {
            items[i].Dispose();
        }
        items.Clear();
    }

    /// <summary>
    /// Unsubscribes the three constructor handlers using new delegates for the same methods, then
    /// disposes the units in all three lists and the event. Listeners get no removal notice here.
    /// </summary>
    protected override void _DisposeInternal()
    {
        _instance.RemoveListener(new SlotInfo.TroopsHandler(OnSlotChanged));
        _instance.RemoveListener(new SlotInfo.StateHandler(OnSlotChanged));
        _instance.RemoveListener(new Callback<Building>(OnBuildingChanged));
        DisposeItems(_Citizen);
        DisposeItems(_newItem);
        DisposeItems(_oldItem);
        DataChanged.Dispose();
    }
}

/// <summary>
/// Record whose members map to short column names. UserID, StartTime, EndTime and Lord are set
/// through _SetProperty; RecordId, Version, the two names and Level are plain fields.
/// </summary>
public sealed class LordRecord : ObservableEntity
{
    [Column("ID")] public string RecordId;

    [Column("VER")] public long Version;

    [Column("A")] public string PrimaryName;

    [Column("B")] public string SecondaryName;

    [Column("D")] public int Level;

    [Exposed]
    private string _UserID;

    [Exposed]
    private System.DateTime _StartTime;

    [Exposed]
    private System.DateTime _EndTime;

    [Exposed]
    private LordInfo _Lord;

    [Column("C")]
    public string UserID
    {
        get { return _UserID; }
        set { _SetProperty(MessageFactory.LookupString(1648980100), ref _UserID, value); }
    }

    [Column("E")]
    public System.DateTime StartTime
    {
        get { return _StartTime; }
        set { _SetProperty(MessageFactory.LookupString(1648975522), ref _StartTime, value); }
    }

    [Column("F")]
    public System.DateTime EndTime
    {
        get { return _EndTime; }
        set { _SetProperty(MessageFactory.LookupString(1648981312), ref _EndTime, value); }
    }

    [Column("G")]
    public LordInfo Lord
    {
        get { return _Lord; }
        set { _SetProperty(MessageFactory.LookupString(1648936912), ref _Lord, value); }
    }

    /// <summary>
    /// True while EndTime is later than the current UTC time; a record ending exactly now counts as
    /// inactive.
    /// </summary>
    public bool IsActive
    {
        get { return _EndTime > System.DateTime.UtcNow; }
    }

    /// <summary>
    /// Copies only from a record with the same RecordId and a strictly higher Version; equal or
    /// older versions are ignored. The assignments are bracketed by BeginUpdate and EndUpdate.
    /// </summary>
    public void CopyFrom(LordRecord other)
    {
        if (other.RecordId == RecordId && other.Version > Version)
        {
            BeginUpdate();
            UserID = other.UserID;
            StartTime = other.StartTime;
            EndTime = other.EndTime;
            Version = other.Version;
            Lord = other.Lord;
            PrimaryName = other.PrimaryName;
            SecondaryName = other.SecondaryName;
            Level = other.Level;
            EndUpdate();
        }
    }
}
