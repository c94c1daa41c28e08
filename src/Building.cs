/*
 * Models one structure placed in a city on the client. It holds persisted columns and observable
 * state, derives timers, energy, health and production from them, and carries out player actions
 * locally. Most actions follow the same order: check against Parent (a SlotInfo) and PlayerState,
 * queue a numbered UserBatchCommand and usually flush RequestBatcher, then deduct resources or
 * gems and change state inside BeginUpdate/EndUpdate. UpdateState is the periodic tick that
 * finishes upgrades and demolitions, heals, recovers health, completes research and troop batches,
 * and turns turrets. LastHarvest is shared by harvesting, troop training progress and timed
 * repairs, so changing it in one path affects the others.
 */
using System;
using System.Collections.Generic;
using Mineria.Data;
using Mineria.Utils;
using UnityEngine;
using ServiceHub.Model;

/// <summary>
/// Setters go through _SetProperty so bound views get change notifications. Parent must be assigned
/// before almost any derived member is read, because Info, MaxLevel and the cost paths all look
/// definitions up through it.
/// </summary>
public sealed class Building : ObservableEntity
{
	[Column("A")]
	public long BuildingId;

	[Column("B")]
	public long BuildingTypeId;

	/// <summary>
	/// Exposed backing fields. The persisted ones are written through the Column-tagged properties
	/// below; the others hold derived values that the Update methods recompute.
	/// </summary>
	[Exposed]
	private long mState;
	[Exposed]
	private long mLevel;
	[Exposed]
	private long mX;
	[Exposed]
	private long mY;
	[Exposed]
	private DateTime mUpgradeReady;
	[Exposed]
	private DateTime mLastHarvest;
	[Exposed]
	private long mInventory;
	[Exposed]
	private ResourceLoot mLoot;
	[Exposed]
	private float mHealth;
	[Exposed]
	private long mHelpRequest;
	[Exposed]
	private int mFlag;
	[Exposed]
	private DateTime mStartTime;
	[Exposed]
	private DateTime mEnergyRecoveryReady;
	[Exposed]
	private DateTime mTroopBoostEnd;
	[Exposed]
	private int mAlmightyLevel;
	[Exposed]
	private SlotInfo mParent;
	[Exposed]
	private bool mIsMoving;
	[Exposed]
	private bool mIsMining;
	[Exposed]
	private bool mIsNextLevelReady;
	/// <summary>
	/// Position recorded by SavePosition and written back by RestorePosition; it is stored as
	/// floats and cast back to long on restore.
	/// </summary>
	[Exposed]
	private Vector2 mDragPosition;
	/// <summary>
	/// Cached remaining upgrade or repair time. It is only current after UpdateBuildingTime has
	/// run.
	/// </summary>
	[Exposed]
	private TimeSpan mBuildingTime;
	[Exposed]
	private TimeSpan mTotalTrainingTime;
	[Exposed]
	private bool mRenderHasBoost;
	[Exposed]
	private TimeSpan mCurrentUnitTrainingTime;
	[Exposed]
	private float mAccumulatedResource;
	[Exposed]
	private long mEnergy;
	[Exposed]
	private float mWeaponDirection;
	/// <summary>
	/// Not exposed. This is a real-time stamp (DateTime.UtcNow, not ServerClock) that throttles the
	/// random turret rotation in UpdateState.
	/// </summary>
	private DateTime mLastRotation;

	/// <summary>
	/// Ordered training or healing queue. Only the entry at index 0 makes progress: UpdateState and
	/// UpdateCurrentUnitTrainingTime both work on Troops[0].
	/// </summary>
	[Exposed]
	public ObservableList<Troop> Troops = new ObservableList<Troop>(MessageFactory.LookupString(1648950289), true, true);

	/// <summary>
	/// Fired at the start of Harvest for handlers added through RegisterChangeHandler, and disposed
	/// in _DisposeInternal.
	/// </summary>
	[Exposed]
	private DisposableEvent mOnDestroying = new DisposableEvent();

	/// <summary>
	/// Values written in this class: 0 when an upgrade, build or demolition starts, 1 when it
	/// finishes, 2 while healing; IsPending tests for -1.
	/// </summary>
	[Column("C")]
	public long State
	{
		get { return mState; }
		set
		{
			// The guard and the captured prev value make Parent.BuildingStateUpdated fire exactly
			// once per real transition, with both the old and the new value.
			if (mState != value)
			{
				var prev = mState;
				_SetProperty(ref mState, value);
				if (Parent != null)
					Parent.BuildingStateUpdated(this, prev, value);
			}
		}
	}

	[Column("D")]
	public long Level
	{
		get { return mLevel; }
		set { _SetProperty(ref mLevel, value); }
	}

	[Column("E")]
	public long X
	{
		get { return mX; }
		set { _SetProperty(ref mX, value); }
	}

	[Column("F")]
	public long Y
	{
		get { return mY; }
		set { _SetProperty(ref mY, value); }
	}

	[Column("G")]
	public DateTime UpgradeReady
	{
		get { return mUpgradeReady; }
		set { _SetProperty(ref mUpgradeReady, value); }
	}

	[Column("H")]
	public DateTime LastHarvest
	{
		get { return mLastHarvest; }
		set { _SetProperty(ref mLastHarvest, value); }
	}

	/// <summary>
	/// Array view of Troops used for the persisted column. The getter returns a copy; the setter
	/// clears the observable list and refills it, so listeners see a clear followed by adds.
	/// </summary>
	[Column("I")]
	public Troop[] TroopsArray
	{
		get { return Troops.ToArray(); }
		set
		{
			Troops.Clear();
			Troops.AddRange(value);
		}
	}

	[Column("J")]
	public long Inventory
	{
		get { return mInventory; }
		set { _SetProperty(ref mInventory, value); }
	}

	[Column("K")]
	public ResourceLoot Loot
	{
		get { return mLoot; }
		set { _SetProperty(ref mLoot, value); }
	}

	[Column("L")]
	public float Health
	{
		get { return mHealth; }
		set { _SetProperty(ref mHealth, value); }
	}

	[Column("M")]
	public long HelpRequest
	{
		get { return mHelpRequest; }
		set { _SetProperty(ref mHelpRequest, value); }
	}

	/// <summary>
	/// Bit field read by the properties below: 0x01 destroying, 0x02 damaged, 0x08 emperor city.
	/// Demolition sets 0x01 and TryBuildOrUpgrade clears it.
	/// </summary>
	[Column("O")]
	public int Flag
	{
		get { return mFlag; }
		set { _SetProperty(ref mFlag, value); }
	}

	[Column("P")]
	public DateTime StartTime
	{
		get { return mStartTime; }
		set { _SetProperty(ref mStartTime, value); }
	}

	[Column("Q")]
	public DateTime EnergyRecoveryReady
	{
		get { return mEnergyRecoveryReady; }
		set { _SetProperty(ref mEnergyRecoveryReady, value); }
	}

	[Column("R")]
	public DateTime TroopBoostEnd
	{
		get { return mTroopBoostEnd; }
		set { _SetProperty(ref mTroopBoostEnd, value); }
	}

	[Column("S")]
	public int AlmightyLevel
	{
		get { return mAlmightyLevel; }
		set { _SetProperty(ref mAlmightyLevel, value); }
	}

	/// <summary>
	/// Writes the field directly, so no change notification is raised. For type 9 the setter moves
	/// the Resources.CollectionChanged subscription from the old SlotInfo to the new one.
	/// BuildingTypeId must already be set when Parent is assigned, or no subscription is made.
	/// </summary>
	[Exposed]
	public SlotInfo Parent
	{
		get { return mParent; }
		set
		{
			if (mParent != null && BuildingTypeId == 9)
				mParent.Resources.CollectionChanged -= OnResourcesChanged;
			mParent = value;
			if (mParent != null && BuildingTypeId == 9)
				mParent.Resources.CollectionChanged += OnResourcesChanged;
		}
	}

	[Exposed]
	public bool IsMoving
	{
		get { return mIsMoving; }
		set { _SetProperty(ref mIsMoving, value); }
	}

	/// <summary>
	/// Backed by mIsMining. Parent.BuildingWorkingStateUpdated is called only when the value
	/// actually flips.
	/// </summary>
	[Exposed]
	public bool IsWorking
	{
		get { return mIsMining; }
		set
		{
			var prev = mIsMining;
			_SetProperty(ref mIsMining, value);
			if (mIsMining != prev && Parent != null)
				Parent.BuildingWorkingStateUpdated(this);
		}
	}

	[Exposed]
	public bool IsHealthAvailableToSpy { get { return PlayerState.Current.SpyLevel > 3; } }
	/// <summary>
	/// Tiered by spy level. Level 2 or below sees nothing; up to 3 sees army stations; up to 4 also
	/// sees BuildingTypeId 0; up to 6 sees any building whose Info.Group is not 2; above that sees
	/// everything. For example, SpyLevel 5 sees a group-1 building but not a group-2 one.
	/// </summary>
	[Exposed]
	public bool IsLevelInfoAvailableToSpy
	{
		get
		{
			var result = false;
			if (PlayerState.Current.SpyLevel <= 2)
				result = false;
			else if (PlayerState.Current.SpyLevel <= 3)
				result = Info.Model.IsArmyStation;
			else if (PlayerState.Current.SpyLevel <= 4)
				result = BuildingTypeId == 0 || Info.Model.IsArmyStation;
			else if (PlayerState.Current.SpyLevel <= 6)
				result = Info.Group != 2;
			else
				result = true;
			return result;
		}
	}

	/// <summary>
	/// The getter recomputes on every read, so reading it can raise a change notification when
	/// readiness has flipped.
	/// </summary>
	[Exposed]
	public bool IsNextLevelReady
	{
		get
		{
			RefreshNextLevelReady();
			return mIsNextLevelReady;
		}
	}

	/// <summary>
	/// Needs a non-null Parent in local city mode, a free builder and a level below the maximum. It
	/// then requires the unlock building and enough available crystal, mithril and gold for
	/// costMetal, costMineral and costEnergy. Gem and bag-item costs are not part of this check.
	/// </summary>
	public void RefreshNextLevelReady()
	{
		bool result = false;
		if (Parent.State == SlotInfo.CityMode.Local && Parent.AvailableBuilderCount > 0 && Level < NextLevel)
		{
			var Next = NextLevelInfo;
			if (Parent.HasResource(Next.Cost.unlockType, Next.Cost.unlockLevel) && Parent.CrystalAvailable >= Next.Cost.costMetal && Parent.MithrilAvailable >= Next.Cost.costMineral && Parent.GoldAvailable >= Next.Cost.costEnergy)
				result = true;
		}
		_SetProperty(MessageFactory.LookupString(1648975377), ref mIsNextLevelReady, result);
	}

	/// <summary>
	/// Subscribed only for type 9 (see Parent). IsWorking becomes true as soon as any entry in
	/// Parent.Resources has a positive Amount, and false when all are zero or Parent is null.
	/// </summary>
	void OnResourcesChanged(object a, CollectionChangedEventArgs b)
	{
		if (BuildingTypeId == 9)
		{
			var tmp = false;
			if (Parent != null)
				for (var i = 0; i < Parent.Resources.Count; ++i)
					if (Parent.Resources[i].Amount > 0)
					{
						tmp = true;
						break;
					}
			IsWorking = tmp;
		}
	}

	/// <summary>
	/// Compares the cached BuildingTime, not a fresh value, against
	/// ConfigData.RankingRefreshSeconds. It is therefore only accurate after UpdateBuildingTime has
	/// run for the current moment.
	/// </summary>
	[Exposed]
	public bool IsFreeUpgradeAvailable { get { return IsUpgrading && BuildingTime.TotalSeconds < ConfigData.Current.RankingRefreshSeconds; } }

	/// <summary>
	/// RequestGuildHelp sets HelpRequest to Level + 1, which turns this off until the upgrade
	/// completes and Level catches up.
	/// </summary>
	[Exposed]
	public bool IsGuildHelpAvailable { get { return PlayerState.Current.IsGuildHelpAvailable && HelpRequest <= Level; } }

	/// <summary>
	/// Looked up again on every read, so it follows Level changes at once; UpdateState relies on
	/// this when it sets Health after incrementing Level.
	/// </summary>
	[Exposed]
	public BuildingDefinition Info { get { return Parent.GetBuilding(BuildingTypeId, Level); } }

	/// <summary>
	/// Clamped to the maximum: with Level 10 and MaxLevel 10 it returns 10, so the Level &lt;
	/// NextLevel test in RefreshNextLevelReady fails at the cap.
	/// </summary>
	[Exposed]
	public long NextLevel { get { return Math.Min(Level + 1, MaxLevel); } }

	[Exposed]
	public long MaxLevel { get { return Parent.GetBuilding(BuildingTypeId); } }

	/// <summary>
	/// Uses the same clamp as NextLevel; at the maximum level it returns the current level's
	/// definition.
	/// </summary>
	[Exposed]
	public BuildingDefinition NextLevelInfo { get { return Parent.GetBuilding(BuildingTypeId, Math.Min(Level + 1, Parent.GetBuilding(BuildingTypeId))); } }

	/// <summary>
	/// X and Y are the centre of the footprint. With TileSize 4 at X 10 the box starts at 8 and is
	/// 4 wide.
	/// </summary>
	[Exposed]
	public Rectangle BoundingBox
	{
		get
		{
			return new Rectangle
			{
				X = X - Info.Model.TileSize / 2,
				Y = Y - Info.Model.TileSize / 2,
				Width = Info.Model.TileSize,
				Height = Info.Model.TileSize
			};
		}
	}

	/// <summary>
	/// Same centring as BoundingBox, but at least 8 wide. With TileSize 2 at X 10 it starts at 6
	/// with width 8.
	/// </summary>
	[Exposed]
	public Rectangle DraggingBox
	{
		get
		{
			var width = Math.Max(8, Info.Model.TileSize);
			return new Rectangle
			{
				X = X - width / 2,
				Y = Y - width / 2,
				Width = width,
				Height = width
			};
		}
	}

	public void SavePosition(long x, long y)
	{
		mDragPosition.x = x;
		mDragPosition.y = y;
	}

	public void RestorePosition()
	{
		X = (long) mDragPosition.x;
		Y = (long) mDragPosition.y;
	}

	[Exposed]
	public TimeSpan BuildingTime { get { return mBuildingTime; } }

	/// <summary>
	/// Remaining time is clamped at zero. A ready time 90 s ahead gives 90 s; a ready time in the
	/// past gives zero.
	/// </summary>
	void UpdateBuildingTime(DateTime now)
	{
		_SetProperty(MessageFactory.LookupString(1648975366), ref mBuildingTime, TimeSpan.FromSeconds(Math.Max(0, (UpgradeReady - now).TotalSeconds)));
	}

	/// <summary>
	/// Strictly greater than, so the exact TroopBoostEnd instant counts as unboosted.
	/// </summary>
	public bool IsBoostedAt(DateTime time)
	{
		return TroopBoostEnd > time;
	}

	/// <summary>
	/// Returns effective training progress since LastHarvest. The boost multiplier applies only
	/// when LastHarvest itself falls inside the boost. Example with ratio 2: the boost ends 100 s
	/// after LastHarvest and time is 150 s after it, giving 100 × 2 + 50 = 250.
	/// </summary>
	public double GetHarvestElapsedSeconds(DateTime time)
	{
		var result = (time - LastHarvest).TotalSeconds;
		if (IsBoostedAt(LastHarvest))
		{
			if (IsBoostedAt(time))
				result *= Parent.BarrackBoostRatio;
			else
				result = (TroopBoostEnd - LastHarvest).TotalSeconds * Parent.BarrackBoostRatio + (time - TroopBoostEnd).TotalSeconds;
		}
		return result;
	}

	/// <summary>
	/// Converts remaining effective work into wall-clock seconds under the boost. Example with
	/// ratio 2, 300 s remaining and 100 s of boost left: the boost covers 200 effective seconds, so
	/// the result is 200 / 2 + 100 = 200. With only 150 s remaining the result is 150 / 2 = 75.
	/// </summary>
	public double GetTrainingSeconds(DateTime now)
	{
		UpdateTotalTrainingTime(now);
		var tmp = TotalTrainingTime.TotalSeconds;
		if (IsBoostedAt(now))
		{
			var underTimeSec = (TroopBoostEnd - now).TotalSeconds * Parent.BarrackBoostRatio;
			if (underTimeSec > tmp)
				tmp /= Parent.BarrackBoostRatio;
			else
				tmp = underTimeSec / Parent.BarrackBoostRatio + (tmp - underTimeSec);
		}
		return tmp;
	}

	[Exposed]
	public TimeSpan TotalTrainingTime { get { return mTotalTrainingTime; } }

	/// <summary>
	/// Refreshes the timers, then adds TotalTrainingTime directly, without the boost conversion
	/// that GetTrainingSeconds applies.
	/// </summary>
	[Exposed]
	public DateTime TotalTrainingReady
	{
		get
		{
			var now = ServerClock.GetNow();
			UpdateTrainings(now);
			return now + TotalTrainingTime;
		}
	}

	/// <summary>
	/// Runs only for category 2. Sums costTime × Amount × TroopTimeCostRatio over the whole queue
	/// and subtracts the effective elapsed time, clamped at zero. Example: 10 units at 30 s with
	/// ratio 1 and 45 s elapsed gives 300 − 45 = 255 s. IsWorking follows the raw sum, so a
	/// non-empty queue counts as working.
	/// </summary>
	void UpdateTotalTrainingTime(DateTime now)
	{
		if (Info.Category == 2)
		{
			var time = 0d;
			foreach (var t in Troops)
			{
				var tmp = Parent.GetTroop(t.Type, 0);
				time += tmp.Cost.costTime * t.Amount * TroopTimeCostRatio;
			}

			_SetProperty(MessageFactory.LookupString(1648918872), ref mTotalTrainingTime, TimeSpan.FromSeconds(Math.Max(0, time - GetHarvestElapsedSeconds(now))));
			IsWorking = time > 0;
		}
	}

	[Exposed]
	public bool IsUnderBoost { get { UpdateBoostStatus(ServerClock.GetNow()); return mRenderHasBoost; } }

	void UpdateBoostStatus(DateTime now)
	{
		_SetProperty(MessageFactory.LookupString(1648975419), ref mRenderHasBoost, IsBoostedAt(now));
	}

	/// <summary>
	/// Elapsed time since StartTime plus the cached remaining time, so it is only as fresh as the
	/// last UpdateTrainings call.
	/// </summary>
	[Exposed]
	public TimeSpan TotalWorkTime { get { return ServerClock.GetNow() - StartTime + TotalTrainingTime; } }

	[Exposed]
	public TimeSpan CurrentUnitTrainingTime { get { return mCurrentUnitTrainingTime; } }

	/// <summary>
	/// UpdateState advances LastHarvest for each unit it completes, so this is the time left on the
	/// single unit at the head of the queue. Example: costTime 30 with 12 s elapsed gives 18 s; an
	/// empty queue gives 0.
	/// </summary>
	void UpdateCurrentUnitTrainingTime(DateTime now)
	{
		if (Info.Category == 2)
		{
			double time = 0;
			if (Troops.Count > 0)
				time = Math.Max(0, Parent.GetTroop(Troops[0].Type, 0).Cost.costTime * TroopTimeCostRatio - GetHarvestElapsedSeconds(now));
			_SetProperty(MessageFactory.LookupString(1648918970), ref mCurrentUnitTrainingTime, TimeSpan.FromSeconds(time));
		}
	}

	public void Refresh(DateTime now)
	{
		UpdateTrainings(now);
	}

	/// <summary>
	/// Wraps both timer updates in one BeginUpdate/EndUpdate so their notifications are grouped.
	/// </summary>
	void UpdateTrainings(DateTime now)
	{
		BeginUpdate();
		UpdateTotalTrainingTime(now);
		UpdateCurrentUnitTrainingTime(now);
		EndUpdate();
	}

	[Exposed]
	public float AccumulatedResource { get { return mAccumulatedResource; } }

	/// <summary>
	/// Runs only for category 1. Production is per hour: 360 per hour over 1800 s gives 180, capped
	/// at EffectiveCapacity. IsWorking turns false once the cap is reached.
	/// </summary>
	void UpdateAccumulatedResource(DateTime now)
	{
		if (Info.Category == 1)
		{
			var time = (now - LastHarvest).TotalSeconds;
			_SetProperty(MessageFactory.LookupString(1648947311), ref mAccumulatedResource, (float) Math.Min(EffectiveCapacity, time * EffectiveProduction / 3600d));
			IsWorking = AccumulatedResource < EffectiveCapacity;
		}
	}

	[Exposed]
	public long Energy { get { return mEnergy; } }
	/// <summary>
	/// Only types 7 and 17 can have a cap, controlled by config. For type 17, a war on the parent's
	/// continent can override the global setting.
	/// </summary>
	[Exposed]
	public bool HasEnergyCap
	{
		get
		{
			var result = false;
			switch (BuildingTypeId)
			{
				case 7:
					result = !ConfigData.Current.NoEnergyCapOnBarrack;
					break;
				case 17:
					result = !ConfigData.Current.NoEnergyCapOnHospital;
					if (Parent != null && Parent.Continent != null && Parent.Continent.War != null && Parent.Continent.War.OverrideGlobalHospitalEnergyCap)
						result = Parent.Continent.War.EnableHospitalEnergyCap;
					break;
			}
			return result;
		}
	}

	/// <summary>
	/// Full energy is Info.EnergyPoint once EnergyRecoveryReady has passed; before that, remaining
	/// seconds × EnergyRegenerateRate is subtracted. Example: 100 points, rate 0.5, ready 60 s away
	/// gives 100 − 30 = 70. The value is also returned so the queue methods can compare it
	/// directly.
	/// </summary>
	long UpdateEnergy(DateTime now)
	{
		var result = Info.EnergyPoint;
		if (EnergyRecoveryReady > now)
			result = Math.Max(0, Info.EnergyPoint - (long)((EnergyRecoveryReady - now).TotalSeconds * EnergyRegenerateRate));
		_SetProperty(MessageFactory.LookupString(1648947252), ref mEnergy, result);
		return result;
	}

	/// <summary>
	/// Moves the recovery point later by the energy cost divided by the rate. It starts from now if
	/// recovery had already finished, so an expired debt is not carried over. Example: a cost of 40
	/// at rate 0.5 adds 80 s, after which UpdateEnergy reports 100 − 80 × 0.5 = 60.
	/// </summary>
	public void AddEnergyRecoveryTime(long cost, DateTime now)
	{
		if (HasEnergyCap)
		{
			if (EnergyRecoveryReady < now)
				EnergyRecoveryReady = now;
			EnergyRecoveryReady = EnergyRecoveryReady.AddSeconds(GetEnergyCost(cost) / EnergyRegenerateRate);
			UpdateEnergy(now);
		}
	}

	/// <summary>
	/// Converts a training time cost into energy. Types 7 and 8 divide by GiftRateScale, type 17 by
	/// GiftDropScale, and every other type returns the time unchanged.
	/// </summary>
	public float GetEnergyCost(long timeCost)
	{
		float cost = timeCost;
		switch (BuildingTypeId)
		{
			case 7:
			case 8:
				cost /= ConfigData.Current.GiftRateScale;
				break;
			case 17:
				cost /= ConfigData.Current.GiftDropScale;
				break;
		}
		return cost;
	}

	/// <summary>
	/// Used as points per second, since callers multiply or divide it with TotalSeconds. Type 17
	/// takes its rate from a different config value.
	/// </summary>
	[Exposed]
	public float EnergyRegenerateRate
	{
		get
		{
			var rate = ConfigData.Current.ContinentBonusRate;
			switch (BuildingTypeId)
			{
				case 17:
					rate = ConfigData.Current.GiftBatchMinutes;
					break;
			}
			return rate;
		}
	}

	[Exposed]
	public float WeaponDirection { get { return mWeaponDirection; } }

	[Exposed]
	public bool IsUpgrading { get { return State == Structure.StructureState.Upgrading && UpgradeReady > ServerClock.GetNow(); } }

	[Exposed]
	public bool IsPending { get { return State == -1; } }

	[Exposed]
	public bool IsDamaged { get { return (Flag & 0x02) > 0; } }

	[Exposed]
	public bool IsDestroying { get { return (Flag & 0x01) > 0; } }

	/// <summary>
	/// The destroy bit is set and no timer is running, meaning a demolition whose countdown has
	/// passed.
	/// </summary>
	[Exposed]
	public bool IsDestroyed { get { return !IsUpgrading && IsDestroying; } }

	[Exposed]
	public bool IsEmperorCity { get { return (Flag & 0x08) > 0; } }

	[Exposed]
	public bool IsHealing { get { return State == 2 && UpgradeReady > ServerClock.GetNow(); } }

	/// <summary>
	/// Group 3 uses the current level's costTime. Every other group sums half of each level's
	/// costTime from 1 up to Level: levels costing 10, 20 and 40 give 5 + 10 + 20 = 35.
	/// </summary>
	[Exposed]
	public double TimeToDestroy
	{
		get
		{
			double time = Info.Cost.costTime;
			if (Info.Group != 3)
			{
				time = 0;
				for (var i = 1; i <= Level; i++)
					time += Parent.GetBuilding(BuildingTypeId, i).Cost.costTime / 2;
			}
			return time;
		}
	}

	/// <summary>
	/// Handlers added here run when Harvest starts, not on destruction.
	/// </summary>
	public void RegisterChangeHandler(EventHandler e)
	{
		mOnDestroying.Register(e);
	}

	public void UnregisterChangeHandler(EventHandler e)
	{
		mOnDestroying.Unregister(e);
	}

	[Exposed]
	public long TotalTroopsInTraining
	{
		get
		{
			long result = 0;
			foreach (var t in Troops)
				result += t.Amount;
			return result;
		}
	}

	/// <summary>
	/// Occupied space is computed by Troop.CalculateUnitSpace rather than by raw counts; queue
	/// checks compare it against Info.Capacity.
	/// </summary>
	[Exposed]
	public long TotalTroopsSpaceInTraining
	{
		get
		{
			long result = 0;
			if (Troops != null)
				result = Troop.CalculateUnitSpace(Troops, Parent);
			return result;
		}
	}

	/// <summary>
	/// For types 58, 59 and 61, a positive Parent.Ores.Production replaces Info.Output; otherwise
	/// Info.Output is kept.
	/// </summary>
	[Exposed]
	public long EffectiveProduction
	{
		get
		{
			var result = Info.Output;
			switch (BuildingTypeId)
			{
				case 58:
				case 59:
				case 61:
					if (Parent != null && Parent.Ores != null && Parent.Ores.Production > 0)
						result = Parent.Ores.Production;
					break;
			}
			return result;
		}
	}

	/// <summary>
	/// Returns true when the upgrade needs a bag item and the player holds fewer than required;
	/// with no item cost it returns false.
	/// </summary>
	public bool IsMissingBagItem(BuildingDefinition upgradeData)
	{
		var haveItems = false;
		var item = upgradeData.Cost.costItem;
		if (item != null)
		{
			var amount = PlayerState.Current.GetItemCount(item.Type);
			haveItems = amount < item.Amount;
		}
		return haveItems;
	}

	/// <summary>
	/// For types 58, 59 and 61 the cap is the matching city storage × DefenseMultiplier, truncated,
	/// then limited by Ores.HarvestCapacity. Example: storage 1000 × 0.25 gives 250, and an ore cap
	/// of 200 lowers it to 200. Without Parent, Info.Capacity stands.
	/// </summary>
	[Exposed]
	public long EffectiveCapacity
	{
		get
		{
			var result = Info.Capacity;
			switch (BuildingTypeId)
			{
				case 58:
					if (Parent != null)
					{
						result = (long)(Parent.CrystalStorage * ConfigData.Current.DefenseMultiplier);
						if (Parent.Ores != null)
							result = Math.Min(result, Parent.Ores.HarvestCapacity);
					}
					break;
				case 59:
					if (Parent != null)
					{
						result = (long)(Parent.MithrilStorage * ConfigData.Current.DefenseMultiplier);
						if (Parent.Ores != null)
							result = Math.Min(result, Parent.Ores.HarvestCapacity);
					}
					break;
				case 61:
					if (Parent != null)
					{
						result = (long)(Parent.GoldStorage * ConfigData.Current.DefenseMultiplier);
						if (Parent.Ores != null)
							result = Math.Min(result, Parent.Ores.HarvestCapacity);
					}
					break;
			}
			return result;
		}
	}

	[Exposed]
	public float TroopResourceCostRatio
	{
		get { return BuildingTypeId == 17 ? ConfigData.Current.ResearchDiscountRate : 1.0f; }
	}

	[Exposed]
	public float TroopTimeCostRatio
	{
		get { return BuildingTypeId == 17 ? ConfigData.Current.DodgeRate : 1.0f; }
	}

	/// <summary>
	/// Rounded up and never negative.
	/// </summary>
	public long GetNextLevelGemCost()
	{
		var data = NextLevelInfo;
		return (long)Math.Ceiling(Math.Max(0, data.Cost.GetGemCost(Parent)));
	}

	/// <summary>
	/// Remaining seconds are truncated to a whole number before pricing.
	/// </summary>
	public long GetSpeedUpGemCost(DateTime now)
	{
		return PlayerStats.Current.GetTimeGemCost((long)(UpgradeReady - now).TotalSeconds);
	}

	/// <summary>
	/// Refreshes the total first so the price matches the current remaining time.
	/// </summary>
	public long GetTrainingSpeedUpCost(DateTime now)
	{
		UpdateTotalTrainingTime(now);
		return PlayerStats.Current.GetTimeGemCost((long)TotalTrainingTime.TotalSeconds);
	}

	/// <summary>
	/// Allowed in state 0 or 2 while the timer is still running. The command is flushed before gems
	/// are taken, and the price is read again after the flush.
	/// </summary>
	public void SpeedUpUpgradeWithGems(PlayerState user, DateTime now)
	{
		if (State == Structure.StructureState.Upgrading || State == 2)
		{
			if (UpgradeReady > now)
			{
				if (user.Gem >= GetSpeedUpGemCost(now))
				{
					UserBatchCommand.Execute(202, new BattleReport
					{
						Name = Parent.ID.ToString(),
						StartTicks = BuildingId
					}, now);
					RequestBatcher.GetInstance().FlushBatch();
					user.Gem -= GetSpeedUpGemCost(now);
					BeginUpdate();
					// One second in the past so the strict UpgradeReady < now test in UpdateState
					// passes in this same call.
					UpgradeReady = now.AddSeconds(-1);
					UpdateState(now);
					EndUpdate();
				}
				else
					MessageBox2.ShowBriefly(ServerErrorCode.ERROR_NOT_ENOUGH_GEM);
			}
		}
	}

	/// <summary>
	/// Each resource is charged at most what is available, so balances cannot go negative here; the
	/// gem price from GetGemCost is charged in full.
	/// </summary>
	public void HealWithGems(PlayerState user, DateTime now)
	{
		if (State == Structure.StructureState.Complete && Health < Info.Model.Health)
		{
			var item = GetHealCost();
			var cost = (long)Math.Ceiling(item.GetGemCost(Parent));
			if (user.Gem >= cost)
			{
				UserBatchCommand.Execute(224, new BattleReport
				{
					Name = Parent.ID.ToString(),
					StartTicks = BuildingId
				}, now);
				RequestBatcher.GetInstance().FlushBatch();
				Parent.BeginUpdate();
				Parent.Crystal -= Math.Min(item.costMetal, Parent.CrystalAvailable);
				Parent.Mithril -= Math.Min(item.costMineral, Parent.MithrilAvailable);
				Parent.Gold -= Math.Min(item.costEnergy, Parent.GoldAvailable);
				Parent.EndUpdate();
				user.Gem -= cost;
				// StartHealing sets a past ready time, so the state-2 branch of UpdateState
				// restores full health at once.
				StartHealing(now);
			}
			else
				MessageBox2.ShowBriefly(ServerErrorCode.ERROR_NOT_ENOUGH_GEM);
		}
	}

	public void StartHealing(DateTime now)
	{
		BeginUpdate();
		State = 2;
		UpgradeReady = now.AddSeconds(-1);
		UpdateState(now);
		EndUpdate();
	}

	/// <summary>
	/// Instant upgrade paid in gems. Resources are taken only up to what is available, and the
	/// needed bag item is consumed. Failed checks show a message and leave the state unchanged.
	/// </summary>
	public bool TryUpgrade(PlayerState user, DateTime now)
	{
		var checkResourceFailed = false;
		if (State != Structure.StructureState.Upgrading && Level < Parent.GetBuilding(BuildingTypeId))
		{
			var nextLevel = NextLevelInfo;
			if (Parent.HasResource(nextLevel.Cost.unlockType, nextLevel.Cost.unlockLevel))
			{
				if (!IsMissingBagItem(nextLevel))
				{
					var gemCost = GetNextLevelGemCost();
					if (user.Gem >= gemCost)
					{
						UserBatchCommand.Execute(215, new BattleReport
						{
							Name = Parent.ID.ToString(),
							StartTicks = BuildingId
						}, now);
						RequestBatcher.GetInstance().FlushBatch();
						Parent.BeginUpdate();
						Parent.Crystal -= Math.Min(nextLevel.Cost.costMetal, Parent.CrystalAvailable);
						Parent.Mithril -= Math.Min(nextLevel.Cost.costMineral, Parent.MithrilAvailable);
						Parent.Gold -= Math.Min(nextLevel.Cost.costEnergy, Parent.GoldAvailable);
						if (nextLevel.Cost.costItem != null)
							PlayerState.Current.UseItem(nextLevel.Cost.costItem.Type, nextLevel.Cost.costItem.Amount);
						Parent.EndUpdate();
						user.Gem -= gemCost;
						// For type 0, analytics records the new level and the time since the role
						// was created.
						if (BuildingTypeId == 0)
							AnalyticsTracker.GetInstance().TrackDurationWithCount(Level + 1, ServerClock.GetNow() - PlayerState.Current.RoleCreateTime);
						BeginUpdate();
						State = 0;
						// With a past ready time, UpdateState runs the completion branch now:
						// Level rises and Health resets to the new maximum.
						UpgradeReady = now.AddSeconds(-1);
						UpdateState(now);
						EndUpdate();
					}
					else
						MessageBox2.ShowBriefly(ServerErrorCode.ERROR_NOT_ENOUGH_GEM);
				}
				else
					MessageBox2.ShowBriefly(ServerErrorCode.ERROR_BAG_NOT_ENOUGH_AMOUNT);
			}
			else
				MessageBox2.ShowBriefly(String.Format(Localization.Get("DO_NEED_BUILD"), Parent.GetBuilding(nextLevel.Cost.unlockType, nextLevel.Cost.unlockLevel).Name, nextLevel.Cost.unlockLevel));
		}
		return checkResourceFailed;
	}

	/// <summary>
	/// Clones the cost so the shared Info.Cost is not changed. ratio is the missing fraction of
	/// health. Example: max 1000, health 250 gives ratio 0.75; costMetal 400 × 0.75 × WallBonusRate
	/// 0.5 × (1 − bonus 0.2) = 120. Time uses CriticalHitRate and no bonus.
	/// </summary>
	public Cost GetHealCost()
	{
		var item = PrefabUtils.CloneValue<Cost>(Info.Cost);
		var ratio = 1 - (Health / Info.Model.Health);
		item.costMetal = (long)Mathf.Ceil(item.costMetal * ratio * ConfigData.Current.WallBonusRate * (1 - BonusCalculator.GetValue(29, PlayerState.Current.Bonus)));
		item.costMineral = (long)Mathf.Ceil(item.costMineral * ratio * ConfigData.Current.WallBonusRate * (1 - BonusCalculator.GetValue(29, PlayerState.Current.Bonus)));
		item.costEnergy = (long)Mathf.Ceil(item.costEnergy * ratio * ConfigData.Current.WallBonusRate * (1 - BonusCalculator.GetValue(29, PlayerState.Current.Bonus)));
		item.costTime = (long)Mathf.Ceil(item.costTime * ratio * ConfigData.Current.CriticalHitRate);
		return item;
	}

	/// <summary>
	/// Starts a timed repair of a damaged defense. The command is flushed only when showMessage is
	/// set; otherwise it stays queued in the batcher. On a shortfall, and only when showMessage is
	/// set, a purchase dialog is shown whose confirm buys the gap and retries with a fresh clock.
	/// </summary>
	public void TryRepairDefense(PlayerState user, DateTime now, bool showMessage)
	{
		if (State == Structure.StructureState.Complete && Info.IsDefense && Health < Info.Model.Health)
		{
			var item = GetHealCost();
			if (Parent.CrystalAvailable >= item.costMetal && Parent.MithrilAvailable >= item.costMineral && Parent.GoldAvailable >= item.costEnergy)
			{
				UserBatchCommand.Execute(222, new BattleReport
				{
					Name = Parent.ID.ToString(),
					StartTicks = BuildingId
				}, now);
				if (showMessage)
					RequestBatcher.GetInstance().FlushBatch();
				Parent.BeginUpdate();
				Parent.Crystal -= item.costMetal;
				Parent.Mithril -= item.costMineral;
				Parent.Gold -= item.costEnergy;
				Parent.EndUpdate();
				BeginUpdate();
				State = 2;
				// Inventory keeps the health at repair start and LastHarvest the start time.
				// UpdateState interpolates between them and FinishHealing copies Inventory into
				// Health.
				Inventory = (long)Health;
				LastHarvest = now;
				UpgradeReady = now.AddSeconds(item.costTime);
				UpdateBuildingTime(now);
				EndUpdate();
				MessageBox2.ShowBriefly(string.Format(Localization.Get("ON_PROMPT_START_HEALING"), Info.Name));
			}
			else if (showMessage)
				GoldPurchaseDialog.Show((long)Math.Ceiling(item.GetShortfallGemCost(Parent))).OnConfirm(delegate { item.BuyShortfall(Parent); TryRepairDefense(user, ServerClock.GetNow(), true); });
		}
	}

	/// <summary>
	/// Timed build or upgrade. In checkOnly mode it only checks unlock, item and gem requirements
	/// and returns true when all of them pass, without touching crystal, mithril or gold. In normal
	/// mode it returns false and applies the upgrade or offers to buy the shortfall.
	/// </summary>
	public bool TryBuildOrUpgrade(PlayerState user, DateTime now, bool checkOnly)
	{
		var checkResourceFailed = false;
		if (State != Structure.StructureState.Upgrading && Level < Parent.GetBuilding(BuildingTypeId))
		{
			var nextLevel = NextLevelInfo;
			if (Parent.HasResource(nextLevel.Cost.unlockType, nextLevel.Cost.unlockLevel))
			{
				// When the next level's TypeId is 56 or 57, the gem price comes from the main
				// city's next builder or sage cost instead of costGem.
				var gemCost = nextLevel.Cost.costGem;
				switch (nextLevel.TypeId)
				{
					case 56:
						gemCost = PlayerState.Current.MainCity.NextBuilderCost;
						break;
					case 57:
						gemCost = PlayerState.Current.MainCity.NextSageCost;
						break;
				}
				if (!IsMissingBagItem(nextLevel))
				{
					if (user.Gem >= gemCost)
					{
						if (!checkOnly)
						{
							if (Parent.CrystalAvailable >= nextLevel.Cost.costMetal && Parent.MithrilAvailable >= nextLevel.Cost.costMineral && Parent.GoldAvailable >= nextLevel.Cost.costEnergy)
							{
								// Level 0 is a new placement, so command 201 also carries the type
								// and the X/Y position; upgrades use 205.
								if (Level > 0)
									UserBatchCommand.Execute(205, new BattleReport
									{
										Name = Parent.ID.ToString(),
										StartTicks = BuildingId
									}, now);
								else
									UserBatchCommand.Execute(201, new BattleReport
									{
										Name = Parent.ID.ToString(),
										StartTicks = BuildingId,
										EndTicks = BuildingTypeId,
										ElapsedTicks = X,
										TotalTicks = Y
									}, now);
								RequestBatcher.GetInstance().FlushBatch();
								user.Gem -= gemCost;
								Parent.BeginUpdate();
								Parent.Crystal -= nextLevel.Cost.costMetal;
								Parent.Mithril -= nextLevel.Cost.costMineral;
								Parent.Gold -= nextLevel.Cost.costEnergy;
								if (nextLevel.Cost.costItem != null)
									PlayerState.Current.UseItem(nextLevel.Cost.costItem.Type, nextLevel.Cost.costItem.Amount);
								Parent.EndUpdate();
								if (BuildingTypeId == 0)
									AnalyticsTracker.GetInstance().TrackDurationWithCount(Level + 1, ServerClock.GetNow() - PlayerState.Current.RoleCreateTime);
								BeginUpdate();
								UpgradeReady = now.AddSeconds(nextLevel.Cost.costTime);
								State = 0;
								// Clears the destroy bit so the UpdateState completion treats this
								// as an upgrade rather than a removal.
								Flag &= ~0x01;
								// A first build starts the production and training clocks from
								// now.
								if (Level == 0)
								{
									LastHarvest = now;
									StartTime = now;
								}
								UpdateBuildingTime(now);
								EndUpdate();
								// The placed position becomes the point RestorePosition returns to
								// after a later drag.
								SavePosition(X, Y);
								MessageBox2.ShowBriefly(String.Format(Localization.Get("BC_PROMPT_UPGRADING"), Info.Name));
							}
							else
								GoldPurchaseDialog.Show((long)Math.Ceiling(nextLevel.Cost.GetShortfallGemCost(Parent))).OnConfirm(delegate { nextLevel.Cost.BuyShortfall(Parent); TryBuildOrUpgrade(user, ServerClock.GetNow(), false); });
						}
						else
							checkResourceFailed = true;
					}
					else
						MessageBox2.ShowBriefly(ServerErrorCode.ERROR_NOT_ENOUGH_GEM);
				}
				else
					MessageBox2.ShowBriefly(ServerErrorCode.ERROR_BAG_NOT_ENOUGH_AMOUNT);
			}
			else
				MessageBox2.ShowBriefly(String.Format(Localization.Get("DO_NEED_BUILD"), Parent.GetBuilding(nextLevel.Cost.unlockType, nextLevel.Cost.unlockLevel).Name, nextLevel.Cost.unlockLevel));
		}
		return checkResourceFailed;
	}

	/// <summary>
	/// Instant demolition that consumes one of item 87. Types 0, 9 and 56 are refused. The destroy
	/// bit with a past ready time makes the UpdateState call below queue the removal.
	/// </summary>
	public bool TryDemolishNow(DateTime now)
	{
		var flag = false;
		if (State == Structure.StructureState.Complete)
			if (BuildingTypeId != 0 && BuildingTypeId != 9 && BuildingTypeId != 56)
			{
				UserBatchCommand.Execute(230, new BattleReport
				{
					Name = Parent.ID.ToString(),
					StartTicks = BuildingId,
					Distance = 87
				}, now);
				RequestBatcher.GetInstance().FlushBatch();
				PlayerState.Current.UseItem(87, 1);
				BeginUpdate();
				UpgradeReady = now.AddSeconds(-1);
				State = 0;
				Flag |= 0x01;
				UpdateBuildingTime(now);
				EndUpdate();
				UpdateState(now);
				flag = true;
			}
			else
				MessageBox2.ShowBriefly(ServerErrorCode.ERROR_BUILDING_CANNOT_DESTROY);
		return flag;
	}

	/// <summary>
	/// Same as TryDemolishNow but without the item: removal waits for TimeToDestroy seconds, and
	/// UpdateState completes it once that time has passed.
	/// </summary>
	public bool TryScheduleDemolition(DateTime now)
	{
		var flag = false;
		if (State == Structure.StructureState.Complete)
			if (BuildingTypeId != 0 && BuildingTypeId != 9 && BuildingTypeId != 56)
			{
				UserBatchCommand.Execute(206, new BattleReport
				{
					Name = Parent.ID.ToString(),
					StartTicks = BuildingId
				}, now);
				RequestBatcher.GetInstance().FlushBatch();
				BeginUpdate();
				UpgradeReady = now.AddSeconds(TimeToDestroy);
				State = 0;
				Flag |= 0x01;
				UpdateBuildingTime(now);
				EndUpdate();
				flag = true;
			}
			else
				MessageBox2.ShowBriefly(ServerErrorCode.ERROR_BUILDING_CANNOT_DESTROY);
		return flag;
	}

	/// <summary>
	/// Instant research paid in gems. Research is marked running with a past ready time; completion
	/// happens in the research loop of UpdateState, which only runs when this building is type 10
	/// and the city is local.
	/// </summary>
	public void StartTechnologyUpgrade(PlayerState user, int id, DateTime now)
	{
		if (State == Structure.StructureState.Complete)
		{
			var t = user.Technologies[id];
			if (t.State == 0)
			{
				var nextLevel = t.NextLevelInfo;
				if (nextLevel != null)
				{
					if (Parent.HasResource(nextLevel.Requirements.unlockType, nextLevel.Requirements.unlockLevel) && BuildingState.AreRequirementsMet(user.Technologies, nextLevel.Prerequisites))
					{
						var cost = t.GetUpgradeCost(Parent);
						if (user.Gem >= cost)
						{
							UserBatchCommand.Execute(214, new BattleReport
							{
								Name = Parent.ID.ToString(),
								StartTicks = BuildingId,
								TroopCount = id
							}, now);
							RequestBatcher.GetInstance().FlushBatch();
							Parent.BeginUpdate();
							// Resources are charged at most what is available, as in TryUpgrade.
							Parent.Crystal -= Math.Min(nextLevel.Requirements.costMetal, Parent.CrystalAvailable);
							Parent.Mithril -= Math.Min(nextLevel.Requirements.costMineral, Parent.MithrilAvailable);
							Parent.Gold -= Math.Min(nextLevel.Requirements.costEnergy, Parent.GoldAvailable);
							Parent.EndUpdate();
							user.Gem -= cost;
							t.BeginUpdate();
							t.State = 1;
							t.UpgradeReady = now.AddSeconds(-1);
							t.EndUpdate();
							UpdateState(now);
						}
						else
							MessageBox2.ShowBriefly(ServerErrorCode.ERROR_NOT_ENOUGH_GEM);
					}
					else
						MessageBox2.ShowBriefly(ServerErrorCode.ERROR_BUILDING_DEPENDENCY_MISSING);
				}
				else
					MessageBox2.ShowBriefly(ServerErrorCode.ERROR_TECH_LEVEL_MAX_OUT);
			}
			else
				MessageBox2.ShowBriefly(ServerErrorCode.ERROR_TECH_NOT_READY);
		}
		else
			MessageBox2.ShowBriefly(ServerErrorCode.ERROR_BUILDING_NOT_READY);
	}

	/// <summary>
	/// Each unit of the item removes its attribute-17 value in seconds, and count is raised to at
	/// least 1. Example: a value of 300 with count 3 moves UpgradeReady 900 s earlier. If that
	/// passes now, UpdateState completes the upgrade.
	/// </summary>
	public void ReduceUpgradeTime(PlayerState user, int id, int count, DateTime now)
	{
		if (State == Structure.StructureState.Upgrading || State == 2)
		{
			if (UpgradeReady > now)
			{
				var item = PlayerStats.Current.GetItem(id);
				if (item != null)
				{
					var bci = item.FindAttribute(17);
					if (bci != null)
					{
						count = Math.Max(count, 1);
						UserBatchCommand.Execute(216, new BattleReport
						{
							Name = Parent.ID.ToString(),
							StartTicks = BuildingId,
							Distance = id,
							Casualties = count
						}, now);
						RequestBatcher.GetInstance().FlushBatch();
						user.UseItem(id, count);
						UpgradeReady = UpgradeReady.AddSeconds(bci.Value * -1 * count);
						UpdateState(now);
						MessageBox2.ShowBriefly(string.Format(Localization.Get("BASE_ITEM_TRAIN_TIMES_SPEED_UP"), TimeFormatter.FormatDuration(bci.Value * count, TimeFormatter.FormatKind.Hour)));
					}
					else
						MessageBox2.ShowBriefly(ServerErrorCode.ERROR_UNKNOWN);
				}
				else
					MessageBox2.ShowBriefly(ServerErrorCode.ERROR_UNKNOWN);
			}
		}
	}

	/// <summary>
	/// Closes a repair immediately: State returns to 1 and Health takes the value stored in
	/// Inventory.
	/// </summary>
	public void FinishHealing(DateTime now)
	{
		if (State == 2)
		{
			UserBatchCommand.Execute(223, new BattleReport
			{
				Name = Parent.ID.ToString(),
				StartTicks = BuildingId
			}, now);
			RequestBatcher.GetInstance().FlushBatch();
			State = 1;
			Health = Inventory;
			MessageBox2.ShowBriefly(Localization.Get("ON_PROMPT_HEALTH_FULL"));
		}
	}

	/// <summary>
	/// Timed research that starts only when every research slot is idle. On a resource shortfall a
	/// purchase dialog offers to buy the gap and retries with a fresh clock.
	/// </summary>
	public void StartTechnology(PlayerState user, int id, DateTime now)
	{
		if (State == Structure.StructureState.Complete)
		{
			if (BuildingState.AreAllResearchIdle(user.Technologies))
			{
				var t = user.Technologies[id];
				if (t.State == 0)
				{
					var nextLevel = t.NextLevelInfo;
					if (nextLevel != null)
					{
						if (Parent.HasResource(nextLevel.Requirements.unlockType, nextLevel.Requirements.unlockLevel) && BuildingState.AreRequirementsMet(user.Technologies, nextLevel.Prerequisites))
						{
							if (Parent.CrystalAvailable >= nextLevel.Requirements.costMetal && Parent.MithrilAvailable >= nextLevel.Requirements.costMineral && Parent.GoldAvailable >= nextLevel.Requirements.costEnergy)
							{
								UserBatchCommand.Execute(211, new BattleReport
								{
									Name = Parent.ID.ToString(),
									StartTicks = BuildingId,
									TroopCount = id
								}, now);
								RequestBatcher.GetInstance().FlushBatch();
								Parent.BeginUpdate();
								Parent.Crystal -= nextLevel.Requirements.costMetal;
								Parent.Mithril -= nextLevel.Requirements.costMineral;
								Parent.Gold -= nextLevel.Requirements.costEnergy;
								Parent.EndUpdate();
								t.BeginUpdate();
								t.State = 1;
								t.UpgradeReady = now.AddSeconds(nextLevel.Requirements.costTime);
								t.UpdateResearchTime(now);
								t.EndUpdate();
								// Reports the transition from 0 to 1 so Parent can refresh
								// research views.
								Parent.TechnologyStateUpdated(t, 0, 1);
								MessageBox2.ShowBriefly(string.Format(Localization.Get("BLD_TECH_PROMPT_UPGRADING"), t.Info.Name));
							}
							else
								GoldPurchaseDialog.Show((long)Math.Ceiling(nextLevel.Requirements.GetShortfallGemCost(Parent))).OnConfirm(delegate() { nextLevel.Requirements.BuyShortfall(Parent); StartTechnology(user, id, ServerClock.GetNow()); });
						}
						else
							MessageBox2.ShowBriefly(ServerErrorCode.ERROR_BUILDING_DEPENDENCY_MISSING);
					}
					else
						MessageBox2.ShowBriefly(ServerErrorCode.ERROR_TECH_LEVEL_MAX_OUT);
				}
				else
					MessageBox2.ShowBriefly(ServerErrorCode.ERROR_TECH_NOT_READY);
			}
			else
				MessageBox2.ShowBriefly(ServerErrorCode.ERROR_TECH_QUEUE_FULL);
		}
		else
			MessageBox2.ShowBriefly(ServerErrorCode.ERROR_BUILDING_NOT_READY);
	}

	public void RequestTechnologyHelp(PlayerState user, int id, DateTime now)
	{
		if (State == Structure.StructureState.Complete)
		{
			var t = user.Technologies[id];
			if (t.State == 1)
			{
				UserBatchCommand.Execute(212, new BattleReport
				{
					Name = Parent.ID.ToString(),
					StartTicks = BuildingId,
					TroopCount = id
				}, now);
				RequestBatcher.GetInstance().FlushBatch();
				t.State = 0;
				t.HelpRequest = t.Level;
				Parent.TechnologyStateUpdated(t, 1, -1);
				MessageBox2.ShowBriefly(Localization.Get("ON_PROMPT_HEALTH_FULL"));
			}
		}
		else
			MessageBox2.ShowBriefly(ServerErrorCode.ERROR_BUILDING_NOT_READY);
	}

	/// <summary>
	/// Reads the technology from PlayerState.Current rather than from user; the gem price comes
	/// from GetHelpSpeedup.
	/// </summary>
	public void FinishTechnologyWithGems(PlayerState user, int id, DateTime now)
	{
		if (State == Structure.StructureState.Complete)
		{
			var t = PlayerState.Current.Technologies[id];
			if (t.State == 1)
			{
				var cost = t.GetHelpSpeedup(now);
				if (user.Gem >= cost)
				{
					UserBatchCommand.Execute(213, new BattleReport
					{
						Name = Parent.ID.ToString(),
						StartTicks = BuildingId,
						TroopCount = id
					}, now);
					RequestBatcher.GetInstance().FlushBatch();
					user.Gem -= cost;
					t.UpgradeReady = now.AddSeconds(-1);
					UpdateState(now);
				}
				else
					MessageBox2.ShowBriefly(ServerErrorCode.ERROR_NOT_ENOUGH_GEM);
			}
		}
		else
			MessageBox2.ShowBriefly(ServerErrorCode.ERROR_BUILDING_NOT_READY);
	}

	/// <summary>
	/// Same seconds-per-item rule as ReduceUpgradeTime, applied to a technology. Parent is notified
	/// only if research is still running after the reduction.
	/// </summary>
	public void ReduceTechnologyTime(PlayerState user, int techId, int itemId, int amount, DateTime now)
	{
		if (State == Structure.StructureState.Complete)
		{
			var t = PlayerState.Current.Technologies[techId];
			if (t.State == 1)
			{
				var item = PlayerStats.Current.GetItem(itemId);
				if (item != null)
				{
					var bci = item.FindAttribute(17);
					if (bci != null)
					{
						amount = Math.Max(amount, 1);
						UserBatchCommand.Execute(218, new BattleReport
						{
							Name = Parent.ID.ToString(),
							StartTicks = BuildingId,
							TroopCount = techId,
							Distance = itemId,
							Casualties = amount
						}, now);
						RequestBatcher.GetInstance().FlushBatch();
						user.UseItem(itemId, amount);
						t.UpgradeReady = t.UpgradeReady.AddSeconds(bci.Value * -1 * amount);
						UpdateState(now);
						if (t.UpgradeReady > ServerClock.GetNow())
							Parent.TechnologyStateUpdated(t, 1, 1);
						MessageBox2.ShowBriefly(string.Format(Localization.Get("BASE_ITEM_TRAIN_TIMES_SPEED_UP"), TimeFormatter.FormatDuration(bci.Value * amount, TimeFormatter.FormatKind.Hour)));
					}
					else
						MessageBox2.ShowBriefly(ServerErrorCode.ERROR_UNKNOWN);
				}
				else
					MessageBox2.ShowBriefly(ServerErrorCode.ERROR_UNKNOWN);
			}
		}
		else
			MessageBox2.ShowBriefly(ServerErrorCode.ERROR_BUILDING_NOT_READY);
	}

	/// <summary>
	/// Periodic tick. The order is: finish upgrade or demolition, production, energy, then (unless
	/// disposed) repair, passive recovery, the health cap, research, the troop queue, boost status
	/// and turret aim. Returns true when an upgrade finished or the repair state was processed in
	/// this call.
	/// </summary>
	public bool UpdateState(DateTime now)
	{
		var checkInventoryFailed = false;
		if (State == Structure.StructureState.Upgrading)
		{
			if (UpgradeReady < now)
			{
				BeginUpdate();
				State = 1;
				// Removal is deferred through UpdateManager.BeginInvoke. The closure clears the
				// selection first if it points at this building, then removes it from Parent and
				// recounts.
				if (IsDestroying)
				{
					UpdateManager.BeginInvoke(delegate()
						{
							if (Parent.SelectedBuilding != null && Parent.SelectedBuilding.BuildingId == BuildingId)
								Parent.SelectedBuilding = null;
							MessageBox2.ShowBriefly(String.Format(Localization.Get("BUILD_DEMOLISH_SUCCESS"), Info.Name));
							Parent.Buildings.Remove(this);
							PlayerState.Current.UpdateBuildingCount();
						});
				}
				else
				{
					// Level must rise before Health is set, because Info is looked up by the
					// current Level.
					Level = Level + 1;
					Health = Info.Model.Health;
					MessageBox2.ShowBriefly(String.Format(Localization.Get("BC_PROMPT_UPGRADE_FINISH"), Info.Name, Level));
					if (BuildingTypeId == 0)
					{
						// For type 0, levels above ContinentMaxLevel trigger stat allocation, and
						// a tournament refresh is requested.
						if (Level > ConfigData.Current.ContinentMaxLevel)
							PlayerState.Current.AllocateLeftStatProperty();
						TournamentData.RequestUpdate(2);
					}
				}
				EndUpdate();
				checkInventoryFailed = true;
			}
			else
				UpdateBuildingTime(now);
		}
		UpdateAccumulatedResource(now);
		switch (BuildingTypeId)
		{
			case 7:
			case 17:
				UpdateEnergy(now);
				break;
		}
		if (!IsDisposed)
		{
			if (State == 2)
			{
				if (UpgradeReady < now)
				{
					Health = Info.Model.Health;
					State = 1;
				}
				else
				{
					// Interpolates from the start health stored in Inventory toward the maximum by
					// the fraction of repair time elapsed. Example: start 200, max 1000, halfway
					// through gives 600, truncated to a whole number.
					Health = (long)DimensionHelper.Lerp(Inventory, Info.Model.Health, (float)((now - LastHarvest).TotalSeconds / (UpgradeReady - LastHarvest).TotalSeconds));
					UpdateBuildingTime(now);
				}
				checkInventoryFailed = true;
			}
			// Non-defense buildings, or every building when CityType is 1, regain MaxHealth ×
			// hours since Parent.RecoverStart × RecoverRate; traps are excluded. This uses
			// ServerClock rather than now. Example: max 1000, rate 0.1, 2 h gives +200, capped at
			// the maximum.
			if (!Info.IsDefense || Parent.CityType == 1)
				if (!Info.Model.IsTrap && Health < Info.Model.Health)
					Health = (float)Math.Min(Info.Model.Health, Health + Info.Model.Health * (ServerClock.GetNow() - Parent.RecoverStart).TotalHours * Parent.RecoverRate);
			// Type 31 in a city of CityType 0 gets the same recovery when bonus 48 is active.
			if (Parent.CityType == 0 && BonusCalculator.HasBonus(48, PlayerState.Current.Bonus) && BuildingTypeId == 31 && Health < Info.Model.Health)
				Health = (float)Math.Min(Info.Model.Health, Health + Info.Model.Health * (ServerClock.GetNow() - Parent.RecoverStart).TotalHours * Parent.RecoverRate);

			if (Health > Info.Model.Health)
				Health = Info.Model.Health;
			// Completes research whose time has passed: State returns to 0 and Level rises.
			// Research still running refreshes its time and keeps IsWorking true.
			if (BuildingTypeId == 10 && Parent.State == SlotInfo.CityMode.Local)
			{
				var hasRearching = false;
				var bds = PlayerState.Current.Technologies;
				if (bds != null)
				for (var i = 0; i < bds.Length; ++i)
				{
					if (bds[i] == null)
						continue;
					if (bds[i].State == 1)
					{
						if (bds[i].UpgradeReady < now)
						{
							bds[i].BeginUpdate();
							bds[i].State = 0;
							bds[i].Level++;
							bds[i].EndUpdate();
							MessageBox2.ShowBriefly(string.Format(Localization.Get("BLD_TECH_PROMPT_UPGRADE_FINISH"), bds[i].Info.Name, bds[i].Level));
							Parent.TechnologyStateUpdated(bds[i], 1, 0);
						}
						else
						{
							bds[i].UpdateResearchTime(now);
							hasRearching = true;
							_NotifyPropertyChanged("TechnologyResearchTime");
						}
					}
				}
				IsWorking = hasRearching;
			}

			// Each pass finishes as many whole units of the head entry as effective elapsed time
			// allows, capped at its Amount. Example: 30 s per unit, 100 s elapsed, 5 queued gives
			// 3 done and t = 90. LastHarvest then advances by the wall time those units used, so
			// the leftover 10 s carries to the next unit or entry.
			if (BuildingTypeId == 7 || BuildingTypeId == 8 || BuildingTypeId == 17)
			{
				if (Troops.Count > 0)
				{
					var output = new List<Troop>();
					while (Troops.Count > 0)
					{
						var tmp = Parent.GetTroop(Troops[0].Type, 0);
						var t = GetHarvestElapsedSeconds(now);
						var amount = Math.Min(Troops[0].Amount, (long)Math.Floor(t / (tmp.Cost.costTime * TroopTimeCostRatio)));
						if (amount > 0)
						{
							output.Add(new Troop
							{
								Type = Troops[0].Type,
								Amount = amount
							});
							Troops[0].Amount -= amount;
							t = tmp.Cost.costTime * TroopTimeCostRatio * amount;
							if (IsBoostedAt(LastHarvest))
							{
								if (IsBoostedAt(now))
									LastHarvest = LastHarvest.AddSeconds(t / Parent.BarrackBoostRatio);
								else
								{
									// The boost ended after LastHarvest, so underTimeSec is the
									// effective time it supplied. Example with ratio 2 and 20 s of
									// boost: 40 effective seconds. A batch needing t = 90 moves
									// LastHarvest to TroopBoostEnd + 50.
									var underTimeSec = (TroopBoostEnd - LastHarvest).TotalSeconds * Parent.BarrackBoostRatio;
									if (underTimeSec >= t)
										LastHarvest = LastHarvest.AddSeconds(t / Parent.BarrackBoostRatio);
									else
										LastHarvest = TroopBoostEnd.AddSeconds(t - underTimeSec);
								}
							}
							else
								LastHarvest = LastHarvest.AddSeconds(t);
							if (Troops[0].Amount == 0)
								Troops.RemoveAt(0);
						}
						else
							break;
					}
					// Timers are refreshed after the queue shrinks, then the finished troops go to
					// Parent in one call.
					UpdateTrainings(now);
					if (output.Count > 0)
						Parent.ModifyTroops(output.ToArray(), this);
				}
			}
			UpdateBoostStatus(now);
			if (State == Structure.StructureState.Complete)
			{
				switch (BuildingTypeId)
				{
					case 13:
					case 11:
						// At most once per 1.5 s of real time, with a 1-in-4 chance each tick.
						// Random.Range(-2, 2) returns -2 to 1, so the turret turns +45° on a 1 and
						// −45° otherwise. The angle wraps into ±180: 180 + 45 = 225 becomes −135.
						if ((DateTime.UtcNow - mLastRotation).TotalSeconds > 1.5 && UnityEngine.Random.Range(0, 4) == 0)
						{
							var tmp = mWeaponDirection + 45f * (UnityEngine.Random.Range(-2, 2) > 0 ? 1 : -1);
							if (tmp > 180)
								tmp -= 360;
							if (tmp < -180)
								tmp += 360;
							mLastRotation = DateTime.UtcNow;
							_SetProperty(MessageFactory.LookupString(1648976190), ref mWeaponDirection, tmp);
						}
						break;
					// Type 15 aims from its own position toward the city hall.
					case 15:
						if (Parent != null && Parent.CityHall != null)
						{
							var rotation = DimensionHelper.ToAngle(new Vector2(Parent.CityHall.X, Parent.CityHall.Y) - new Vector2(X, Y));
							_SetProperty(MessageFactory.LookupString(1648976190), ref mWeaponDirection, rotation);
						}
						break;
				}
			}
		}
		return checkInventoryFailed;
	}

	/// <summary>
	/// Refused while the city is under attack or invasion. The amount is the truncated
	/// accumulation. When storage has partial room, only the room is taken, and LastHarvest
	/// advances by the hours that amount represents so the rest stays pending. Example: 100 per
	/// hour, 250 accumulated, room 100 moves LastHarvest 1 h and leaves 150.
	/// </summary>
	public void Harvest(DateTime now)
	{
		if (!Parent.IsUnderAttackOrInvasion)
		{
			mOnDestroying.Invoke(this, null);
			UpdateAccumulatedResource(now);
			var amount = (long)AccumulatedResource;
			switch (BuildingTypeId)
			{
				case 1:
				case 58:
					if (Parent.CrystalStorageAvailable >= amount)
					{
						Parent.Crystal += amount;
						LastHarvest = now;
					}
					else if (Parent.CrystalStorageAvailable > 0)
					{
						amount = Parent.CrystalStorageAvailable;
						LastHarvest = LastHarvest.AddHours((double)amount / EffectiveProduction);
						Parent.Crystal += amount;
					}
					break;
				case 2:
				case 59:
					if (Parent.MithrilStorageAvailable >= amount)
					{
						Parent.Mithril += amount;
						LastHarvest = now;
					}
					else if (Parent.MithrilStorageAvailable > 0)
					{
						amount = Parent.MithrilStorageAvailable;
						LastHarvest = LastHarvest.AddHours((double)amount / EffectiveProduction);
						Parent.Mithril += amount;
					}
					break;
				case 0:
				case 61:
					if (Parent.GoldStorageAvailable >= amount)
					{
						Parent.Gold += amount;
						LastHarvest = now;
					}
					else if (Parent.GoldStorageAvailable > 0)
					{
						amount = Parent.GoldStorageAvailable;
						LastHarvest = LastHarvest.AddHours((double)amount / EffectiveProduction);
						Parent.Gold += amount;
					}
					break;
			}
			// In local mode command 203 is only queued, not flushed. In war mode the amount goes
			// out through ProduceResourcesQuery with the city's world coordinates, cast to int.
			switch (Parent.State)
			{
				case SlotInfo.CityMode.Local:
					UserBatchCommand.Execute(203, new BattleReport
					{
						Name = Parent.ID.ToString(),
						StartTicks = BuildingId
					}, now);
					break;
				case SlotInfo.CityMode.War:
					new ProduceResourcesQuery().Send(new GammaRecord
					{
						StageId = Parent.Continent.Number,
						X = (int)Parent.WorldX,
						Y = (int)Parent.WorldY,
						Amount = (int)amount
					});
					break;
			}
			// Recomputed because LastHarvest may have moved.
			UpdateAccumulatedResource(now);
		}
		else
			MessageBox2.ShowBriefly(ServerErrorCode.ERROR_HARVEST_UNDER_ATTACK);
	}

	/// <summary>
	/// Costs are scaled by ResearchDiscountRate and DodgeRate. Space is measured in unit space
	/// against Info.Capacity, and the energy check is skipped when there is no cap. A request
	/// merges into an entry of the same type; otherwise it needs a free slot, with Info.Output used
	/// as the slot count. The command is queued but not flushed.
	/// </summary>
	public bool QueueHealingTroops(Troop troop, DateTime now)
	{
		var succeeded = false;
		if (State == Structure.StructureState.Complete)
		{
			var t = Parent.GetTroop(troop.Type, 0);
			var space = TotalTroopsSpaceInTraining;
			if (space + t.UnitSpace * troop.Amount <= Info.Capacity)
			{
				Cost cost = t.Cost.ScaleBy(ConfigData.Current.ResearchDiscountRate, ConfigData.Current.DodgeRate);
				var cCost = troop.Amount * cost.costMetal;
				var mCost = troop.Amount * cost.costMineral;
				var gCost = troop.Amount * cost.costEnergy;
				var tCost = troop.Amount * cost.costTime;
				if (UpdateEnergy(now) >= GetEnergyCost(tCost) || !HasEnergyCap)
				{
					if (Parent.CrystalAvailable >= cCost && Parent.MithrilAvailable >= mCost && Parent.GoldAvailable >= gCost)
					{
						foreach (var trainingTroop in Troops)
							if (trainingTroop.Type == troop.Type)
							{
								UserBatchCommand.Execute(220, new BattleReport
								{
									Name = Parent.ID.ToString(),
									StartTicks = BuildingId,
									LeadTroop = new Troop
									{
										Type = troop.Type,
										Amount = troop.Amount
									}
								}, now);
								trainingTroop.Amount += troop.Amount;
								succeeded = true;
								break;
							}
						if (!succeeded)
						{
							if (Troops.Count < Info.Output)
							{
								UserBatchCommand.Execute(220, new BattleReport
								{
									Name = Parent.ID.ToString(),
									StartTicks = BuildingId,
									LeadTroop = new Troop
									{
										Type = troop.Type,
										Amount = troop.Amount
									}
								}, now);
								Troops.Add(troop);
								succeeded = true;
							}
							else
								MessageBox2.ShowBriefly(ServerErrorCode.ERROR_BUILDING_NO_HEALING_SLOT);
						}
						if (succeeded)
						{
							Parent.BeginUpdate();
							Parent.Crystal -= cCost;
							Parent.Mithril -= mCost;
							Parent.Gold -= gCost;
							// Besides the resource cost, the requested troops are reserved on
							// Parent through ReserveTroops.
							Parent.ReserveTroops(troop);
							Parent.EndUpdate();
							AddEnergyRecoveryTime(tCost, now);
							// space was measured before adding, so zero means the queue was empty.
							// Resetting LastHarvest keeps idle time from counting as training
							// progress.
							if (space == 0)
							{
								LastHarvest = now;
								StartTime = now;
							}
							UpdateTrainings(now);
						}
					}
					else if (Parent.CrystalAvailable < cCost)
						MessageBox2.ShowBriefly(Localization.Get("BC_PROMPT_CRYSTAL_NOT_ENOUGH"));
					else if (Parent.MithrilAvailable < mCost)
						MessageBox2.ShowBriefly(Localization.Get("BC_PROMPT_MITHRIL_NOT_ENOUGH"));
					else if (Parent.GoldAvailable < gCost)
						MessageBox2.ShowBriefly(Localization.Get("BC_PROMPT_ENERGY_NOT_ENOUGH"));
				}
				else
					MessageBox2.ShowBriefly(TimeFormatter.LocalizeFormat("BASE_ALL_ENERGY_CONSUME", new object[] { Info.Name }));
			}
			else
				MessageBox2.ShowBriefly(ServerErrorCode.ERROR_BUILDING_NO_HEALING_SPACE);
		}
		else
			MessageBox2.ShowBriefly(ServerErrorCode.ERROR_BUILDING_NOT_READY);
		return succeeded;
	}

	/// <summary>
	/// Cancels up to the requested amount from the first entry of that type. If the head entry
	/// empties, LastHarvest resets to now so the next entry starts from zero. The refund is the
	/// cancelled count × scaled cost × ContinentMergeRate, truncated: 10 units at costMetal 50 with
	/// rate 0.5 return 250.
	/// </summary>
	public void CancelHealingTroops(Troop troop, DateTime now)
	{
		for (var i = 0; i < Troops.Count; i++)
			if (Troops[i].Type == troop.Type)
			{
				var count = Math.Min(Troops[i].Amount, troop.Amount);
				Troops[i].Amount -= count;
				if (Troops[i].Amount == 0)
				{
					Troops.RemoveAt(i);
					if (i == 0)
						LastHarvest = now;
				}
				UserBatchCommand.Execute(221, new BattleReport
				{
					Name = Parent.ID.ToString(),
					StartTicks = BuildingId,
					LeadTroop = new Troop
					{
						Type = troop.Type,
						Amount = count
					}
				}, now);
				var t = Parent.GetTroop(troop.Type, 0);
				var cost = t.Cost.ScaleBy(ConfigData.Current.ResearchDiscountRate, ConfigData.Current.DodgeRate);
				Parent.BeginUpdate();
				Parent.ModifyTroops(troop);
				Parent.Crystal += (long)(count * cost.costMetal * ConfigData.Current.ContinentMergeRate);
				Parent.Mithril += (long)(count * cost.costMineral * ConfigData.Current.ContinentMergeRate);
				Parent.Gold += (long)(count * cost.costEnergy * ConfigData.Current.ContinentMergeRate);
				Parent.EndUpdate();
				UpdateTrainings(now);
				break;
			}
	}

	/// <summary>
	/// Requires free troop capacity on Parent, and this building must be the troop's unlock type at
	/// or above its unlock level. Costs are unscaled. Merging, slot, energy and clock rules match
	/// QueueHealingTroops.
	/// </summary>
	public bool QueueTroopTraining(Troop troop, DateTime now)
	{
		var succeeded = false;
		if (State == Structure.StructureState.Complete)
		{
			if (Parent.AvailableTroopCapacity > 0)
			{
				var t = Parent.GetTroop(troop.Type, 0);
				if (BuildingTypeId == t.Cost.unlockType && Level >= t.Cost.unlockLevel)
				{
					var space = TotalTroopsSpaceInTraining;
					if (space + t.UnitSpace * troop.Amount <= Info.Capacity)
					{
						var cCost = t.Cost.costMetal * troop.Amount;
						var mCost = t.Cost.costMineral * troop.Amount;
						var gCost = t.Cost.costEnergy * troop.Amount;
						var tCost = t.Cost.costTime * troop.Amount;
						if (UpdateEnergy(now) >= GetEnergyCost(tCost) || !HasEnergyCap)
						{
							if (Parent.CrystalAvailable >= cCost && Parent.MithrilAvailable >= mCost && Parent.GoldAvailable >= gCost)
							{
								foreach (var trainingTroop in Troops)
								{
									if (trainingTroop.Type == troop.Type)
									{
										UserBatchCommand.Execute(208, new BattleReport
										{
											Name = Parent.ID.ToString(),
											StartTicks = BuildingId,
											LeadTroop = new Troop
											{
												Type = troop.Type,
												Amount = troop.Amount
											}
										}, now);
										trainingTroop.Amount += troop.Amount;
										succeeded = true;
										break;
									}
								}
								if (!succeeded)
								{
									if (Troops.Count < Info.Output)
									{
										UserBatchCommand.Execute(208, new BattleReport
										{
											Name = Parent.ID.ToString(),
											StartTicks = BuildingId,
											LeadTroop = new Troop
											{
												Type = troop.Type,
												Amount = troop.Amount
											}
										}, now);
										Troops.Add(troop);
										succeeded = true;
									}
									else
										MessageBox2.ShowBriefly(ServerErrorCode.ERROR_BUILDING_NO_TRAINING_SLOT);
								}
								if (succeeded)
								{
									Parent.BeginUpdate();
									Parent.Crystal -= cCost;
									Parent.Mithril -= mCost;
									Parent.Gold -= gCost;
									Parent.EndUpdate();
									AddEnergyRecoveryTime(tCost, now);
									if (space == 0)
									{
										LastHarvest = now;
										StartTime = now;
									}
									UpdateTrainings(now);
								}
							}
							else if (Parent.CrystalAvailable < cCost)
								MessageBox2.ShowBriefly(Localization.Get("BC_PROMPT_CRYSTAL_NOT_ENOUGH"));
							else if (Parent.MithrilAvailable < mCost)
								MessageBox2.ShowBriefly(Localization.Get("BC_PROMPT_MITHRIL_NOT_ENOUGH"));
							else if (Parent.GoldAvailable < gCost)
								MessageBox2.ShowBriefly(Localization.Get("BC_PROMPT_ENERGY_NOT_ENOUGH"));
						}
						else
							MessageBox2.ShowBriefly(TimeFormatter.LocalizeFormat("BASE_ALL_ENERGY_CONSUME", new object[] { Info.Name }));
					}
					else
						MessageBox2.ShowBriefly(ServerErrorCode.ERROR_BUILDING_NO_TRAINING_SPACE);
				}
				else
					MessageBox2.ShowBriefly(ServerErrorCode.ERROR_BUILDING_DEPENDENCY_MISSING);
			}
			else
				MessageBox2.ShowBriefly(ServerErrorCode.ERROR_BUILDING_NO_TROOP_CAPACITY);
		}
		else
			MessageBox2.ShowBriefly(ServerErrorCode.ERROR_BUILDING_NOT_READY);
		return succeeded;
	}

	/// <summary>
	/// Same flow as CancelHealingTroops, with unscaled costs, command 209, and no troop change on
	/// Parent.
	/// </summary>
	public void CancelTroopTraining(Troop troop, DateTime now)
	{
		for (var i = 0; i < Troops.Count; i++)
			if (Troops[i].Type == troop.Type)
			{
				var count = Math.Min(Troops[i].Amount, troop.Amount);
				Troops[i].Amount -= count;
				if (Troops[i].Amount == 0)
				{
					Troops.RemoveAt(i);
					if (i == 0)
						LastHarvest = now;
				}
				UserBatchCommand.Execute(209, new BattleReport
				{
					Name = Parent.ID.ToString(),
					StartTicks = BuildingId,
					LeadTroop = new Troop
					{
						Type = troop.Type,
						Amount = count
					}
				}, now);
				var t = Parent.GetTroop(troop.Type, 0);
				Parent.BeginUpdate();
				Parent.Crystal += (long)(t.Cost.costMetal * count * ConfigData.Current.ContinentMergeRate);
				Parent.Mithril += (long)(t.Cost.costMineral * count * ConfigData.Current.ContinentMergeRate);
				Parent.Gold += (long)(t.Cost.costEnergy * count * ConfigData.Current.ContinentMergeRate);
				Parent.EndUpdate();
				UpdateTrainings(now);
				break;
			}
	}

	/// <summary>
	/// Prices the remaining time, then hands the whole queue to Parent at once and empties it. It
	/// does not check State.
	/// </summary>
	public void FinishTroopTrainingWithGems(PlayerState user, DateTime now)
	{
		var cost = GetTrainingSpeedUpCost(now);
		if (cost <= user.Gem)
		{
			UserBatchCommand.Execute(210, new BattleReport
			{
				Name = Parent.ID.ToString(),
				StartTicks = BuildingId
			}, now);
			RequestBatcher.GetInstance().FlushBatch();
			user.Gem -= cost;
			Parent.ModifyTroops(TroopsArray, this);
			Troops.Clear();
			UpdateTrainings(now);
		}
		else
			MessageBox2.ShowBriefly(ServerErrorCode.ERROR_NOT_ENOUGH_GEM);
	}

	/// <summary>
	/// Replaces TroopBoostEnd with now + HelpBackoffSeconds rather than extending any remaining
	/// boost.
	/// </summary>
	public void ActivateTroopBoost(PlayerState user, DateTime now)
	{
		if (State == Structure.StructureState.Complete)
		{
			if (Parent.BarrackBoostCost <= user.Gem)
			{
				UserBatchCommand.Execute(235, new BattleReport
				{
					Name = Parent.ID.ToString(),
					StartTicks = BuildingId
				}, now);
				RequestBatcher.GetInstance().FlushBatch();
				user.Gem -= Parent.BarrackBoostCost;
				TroopBoostEnd = now.AddSeconds(ConfigData.Current.HelpBackoffSeconds);
			}
			else
				MessageBox2.ShowBriefly(ServerErrorCode.ERROR_NOT_ENOUGH_GEM);
		}
		else
			MessageBox2.ShowBriefly(ServerErrorCode.ERROR_BUILDING_NOT_READY);
	}

	/// <summary>
	/// Moves LastHarvest back so more progress counts. Inside a boost the shift is divided by the
	/// ratio, since elapsed time is multiplied: 600 s at ratio 2 moves it 300 s. Outside a boost
	/// the full shift applies, and if LastHarvest then lands inside the boost, the boost is ended
	/// just before it. StartTime shifts by the full amount.
	/// </summary>
	public void ReduceTroopTrainingTime(PlayerState user, int id, int count, DateTime now)
	{
		if (State == Structure.StructureState.Complete)
		{
			if (TotalTroopsInTraining > 0)
			{
				var item = PlayerStats.Current.GetItem(id);
				if (item != null)
				{
					var bci = item.FindAttribute(17);
					if (bci != null)
					{
						count = Math.Max(count, 1);
						UserBatchCommand.Execute(217, new BattleReport
						{
							Name = Parent.ID.ToString(),
							StartTicks = BuildingId,
							Distance = id,
							Casualties = count
						}, now);
						RequestBatcher.GetInstance().FlushBatch();
						user.UseItem(id, count);
						if (IsBoostedAt(LastHarvest))
							LastHarvest = LastHarvest.AddSeconds((bci.Value * -1 * count) / Parent.BarrackBoostRatio);
						else
						{
							LastHarvest = LastHarvest.AddSeconds(bci.Value * -1 * count);
							if (IsBoostedAt(LastHarvest))
								TroopBoostEnd = LastHarvest.AddSeconds(-1);
						}
						StartTime = StartTime.AddSeconds(bci.Value * -1 * count);
						UpdateState(now);
						Parent.BuildingTroopUpgraded(this);
						MessageBox2.ShowBriefly(string.Format(Localization.Get("BASE_ITEM_TRAIN_TIMES_SPEED_UP"), TimeFormatter.FormatDuration(bci.Value * count, TimeFormatter.FormatKind.Hour)));
					}
					else
						MessageBox2.ShowBriefly(ServerErrorCode.ERROR_UNKNOWN);
				}
				else
					MessageBox2.ShowBriefly(ServerErrorCode.ERROR_UNKNOWN);
			}
		}
		else
			MessageBox2.ShowBriefly(ServerErrorCode.ERROR_BUILDING_NOT_READY);
	}

	/// <summary>
	/// Uses the building's own ratio properties for scaling; an empty list returns a zero Cost.
	/// </summary>
	public Cost GetTroopsCost(IList<Troop> troops)
	{
		var result = new Cost();
		for (var i = 0; i < troops.Count; i++)
		{
			var t = Parent.GetTroop(troops[i].Type, 0);
			var cost = t.Cost.ScaleBy(TroopResourceCostRatio, TroopTimeCostRatio);
			result.costMetal += troops[i].Amount * cost.costMetal;
			result.costMineral += troops[i].Amount * cost.costMineral;
			result.costEnergy += troops[i].Amount * cost.costEnergy;
			result.costTime += troops[i].Amount * cost.costTime;
		}
		return result;
	}

	/// <summary>
	/// Picks a random edge of the footprint with Random.Range(0, 4), which gives 0 to 3, and a
	/// random offset along it. If Parent rejects that point, it scans offsets 0 to TileSize − 1
	/// along the sides and edges; if that also fails, it falls back to the centre.
	/// </summary>
	public Mineria.Data.Point FindSpawnPoint()
	{
		Mineria.Data.Point result;
		var c = new Mineria.Data.Point {X = X, Y = Y};
		result = c;
		var box = BoundingBox;
		switch (UnityEngine.Random.Range(0, 4))
		{
			case 0:
				result.X = box.Left;
				result.Y = (int) (box.Top + UnityEngine.Random.Range(0f, box.Height));
				break;
			case 1:
				result.X = box.Right;
				result.Y = (int) (box.Top + UnityEngine.Random.Range(0f, box.Height));
				break;
			case 2:
				result.X = (int) (box.Left + UnityEngine.Random.Range(0f, box.Width));
				result.Y = box.Top;
				break;
			case 3:
				result.X = (int) (box.Left + UnityEngine.Random.Range(0f, box.Width));
				result.Y = box.Bottom;
				break;
		}
		if (!Parent.IsValid(result))
		{
			for (var i = 0; i < Info.Model.TileSize; i++)
			{
				result = new Mineria.Data.Point(box.Left, box.Bottom + i);
				if (Parent.IsValid(result))
					break;
				result = new Mineria.Data.Point(box.Right, box.Bottom + i);
				if (Parent.IsValid(result))
					break;
				result = new Mineria.Data.Point(box.Left + i, box.Bottom);
				if (Parent.IsValid(result))
					break;
				result = new Mineria.Data.Point(box.Left + i, box.Top);
				if (Parent.IsValid(result))
					break;
			}
		}
		if (!Parent.IsValid(result))
		{
			c = new Mineria.Data.Point();
			c.X = X;
			c.Y = Y;
			result = c;
		}
		return result;
	}

	/// <summary>
	/// Health is floored at 0. Type 0 reduces Loot. When gold goes below zero, the overflow comes
	/// out of the pending accumulation by moving LastHarvest. Example: Loot.Gold 100 with a loss of
	/// 150 gives −50; 200 accumulated becomes 150, and at 300 per hour LastHarvest becomes now −
	/// 1800 s. Types 1 and 2 use the same rule.
	/// </summary>
	public void ApplyDamage(BuildingInfo result)
	{
		if (result != null)
		{
			Health = Math.Max(0, Health - result.HealthDamage);
			if (result.ResourceLoss != null)
			{
				var rssInfo = result.ResourceLoss;
				switch ((int) BuildingTypeId)
				{
					case 0:
						if (Loot != null)
						{
							Loot.Crystal = Math.Max(0, Loot.Crystal - rssInfo.Crystal);
							Loot.Mithril = Math.Max(0, Loot.Mithril - rssInfo.Mithril);
							Loot.Gold -= rssInfo.Gold;
							if (Loot.Gold < 0)
							{
								LastHarvest = ServerClock.GetNow().AddSeconds(Math.Max(0, AccumulatedResource + Loot.Gold) * -3600d / EffectiveProduction);
								Loot.Gold = 0;
							}
						}
						break;
					case 3:
						Inventory = Math.Max(0, Inventory - rssInfo.Crystal);
						break;
					case 4:
						Inventory = Math.Max(0, Inventory - rssInfo.Mithril);
						break;
					case 18:
						Inventory = Math.Max(0, Inventory - rssInfo.Gold);
						break;
					case 1:
						LastHarvest = ServerClock.GetNow().AddSeconds(Math.Max(0, AccumulatedResource - rssInfo.Crystal) * -3600d / EffectiveProduction);
						break;
					case 2:
						LastHarvest = ServerClock.GetNow().AddSeconds(Math.Max(0, AccumulatedResource - rssInfo.Mithril) * -3600d / EffectiveProduction);
						break;
				}
			}
		}
	}

	#region Few properties to handle almighty
	/// <summary>
	/// Checks the cost entry for the next almighty level. unlockType −1 means the requirement is
	/// this building's own Level; otherwise it is the highest level among main-city buildings of
	/// that type. A missing entry, or an unmet requirement (unlockLevel 5 against a best of 4),
	/// counts as capped.
	/// </summary>
	[Exposed]
	public bool IsAlmightyCappedByBuildingDependency
	{
		get
		{
			var targetCost = SeasonData.Current.GetAlmightyCost(BuildingTypeId, AlmightyLevel + 1);
			var dependencyLevel = 0L;
			if (targetCost != null)
			{
				if (targetCost.unlockType == -1)
				{
					dependencyLevel = Level;
				}
				else
				{
					foreach (var building in PlayerState.Current.MainCity.Buildings)
						if (building.BuildingTypeId == targetCost.unlockType && building.Level > dependencyLevel)
							dependencyLevel = building.Level;
				}
				if (targetCost.unlockLevel <= dependencyLevel)
					return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Server round trip. Item amounts from the response are applied first, then the level rises
	/// only when retval is 0, and next runs with the returned items. If item 257 is short, a prompt
	/// opens the shop and retries with the same callback afterwards.
	/// </summary>
	public void TryUpgradeAlmighty(Action<Item[], bool> next)
	{
		if (SeasonData.Current.HasAlmightyLevel(BuildingTypeId))
		{
			var currentAlmightyLevel = AlmightyLevel;
			var maxAlmightyLevel = SeasonData.Current.GetAlmightyMaxLevel(BuildingTypeId);
			if (currentAlmightyLevel < maxAlmightyLevel)
			{
				if (!IsAlmightyCappedByBuildingDependency)
				{
					var costAmount = SeasonData.Current.GetAlmightyCostAmount(BuildingTypeId, AlmightyLevel);
					if (PlayerState.Current.GetItemCount(257) >= costAmount)
					{
						var command = new StatusQuery().Send(new StatusRequest
						{
							BuildingId = BuildingId,
							CurrentLevel = AlmightyLevel
						});
						// Combines with any existing callback instead of replacing it; an error
						// sound plays only when arg2 is non-null.
						command.SetCallback(command.GetCallback() + new CommandBase<StatusRequest, Item2>.Callback(delegate(Item2 sc, PropertyChange arg2)
						{
							if (sc.amount != null)
								for (var i = 0; i < sc.amount.Length; ++i)
									PlayerState.Current.SetItemAmount(sc.amount[i]);
							if (sc.retval == 0)
							{
								AlmightyLevel = AlmightyLevel + 1;
								if (next != null)
									next(sc.amount, arg2 != null);
							}
							else if (arg2 != null)
							{
								WarManager.Net_PlayErrorSE.Invoke(sc.retval);
							}
						}));
					}
					else
					{
						var prompt = ConfirmDialog2.Open(Localization.Get("LB_PROMPT_NOT_ENOUGH_ITEM"), string.Format(Localization.Get("LB_PROMPT_ITEM_NOT_ENOUGH"), PlayerStats.Current.GetItem(257).Name));
						prompt.SetCallback(delegate
						{
							BuildingSystemView.instance.onEnterShopBuy(257, 0, delegate() { TryUpgradeAlmighty(next); });
						});
					}
				}
				else
					MessageBox2.ShowBriefly(ServerErrorCode.ERROR_BUILDING_ALMIGHTY_DEPENDENCY_REQUIRED);
			}
			else
				MessageBox2.ShowBriefly(ServerErrorCode.ERROR_BUILDING_ALMIGHTY_LEVEL_MAXOUT);
		}
	}
	#endregion

	/// <summary>
	/// Available only while the remaining upgrade time is under the free threshold. It completes at
	/// once through the past-ready-time pattern.
	/// </summary>
	public void UseFreeUpgrade(DateTime now)
	{
		if (IsFreeUpgradeAvailable && IsUpgrading)
		{
			UserBatchCommand.Execute(236, new BattleReport
			{
				Name = Parent.ID.ToString(),
				StartTicks = BuildingId
			}, now);
			RequestBatcher.GetInstance().FlushBatch();
			BeginUpdate();
			UpgradeReady = now.AddSeconds(-1);
			UpdateState(now);
			EndUpdate();
		}
	}

	public void RequestGuildHelp(DateTime now)
	{
		if (IsGuildHelpAvailable && IsUpgrading)
		{
			UserBatchCommand.Execute(226, new BattleReport
			{
				Name = Parent.ID.ToString(),
				StartTicks = BuildingId
			}, now);
			RequestBatcher.GetInstance().FlushBatch();
			// Level + 1 marks help as requested for the current upgrade and disables
			// IsGuildHelpAvailable until Level catches up.
			HelpRequest = Level + 1;
			MessageBox2.ShowBriefly(Localization.Get("BC_PROMPT_UPGRADE_NOTIFY"));
		}
	}

	public void RequestTechnologyGuildHelp(BuildingState t, DateTime now)
	{
		if (t.IsGuildHelpAvailable && t.IsResearching)
		{
			UserBatchCommand.Execute(227, new BattleReport
			{
				Name = Parent.ID.ToString(),
				StartTicks = BuildingId,
				TroopCount = t.TypeId
			}, now);
			RequestBatcher.GetInstance().FlushBatch();
			t.HelpRequest = t.Level + 1;
			MessageBox2.ShowBriefly(Localization.Get("BC_PROMPT_TECH_NOTIFY"));
		}
	}

	/// <summary>
	/// Setting Parent to null drops the resource subscription before the event and the base object
	/// are disposed.
	/// </summary>
	protected override void _DisposeInternal()
	{
		Parent = null;
		mOnDestroying.Dispose();
		base._DisposeInternal();
	}
}
