/*
 * A hero record whose column-mapped fields are filled from server data, with setters that raise
 * change notifications through _SetProperty. Level, level table, troop info, energy and the two
 * talent point pools are not stored; each read recomputes them from Experience and the
 * Maintenance.Current and CurrencyList.Current tables. Assign copies a newer server copy into this
 * existing instance, so observers bound to it see the updates.
 */
using Mineria.Data;
using System;

public sealed class Hero : ObservableEntity, IAssignable
{
	[Column("ID")]
	public string Id;

	[Column("A")]
	public string Name;

	[Column("B")]
	public int HeroId;

	[Column("C")]
	public string Tag;

	[Exposed]
	private long experience;

	[Exposed]
	private int state;

	/// <summary>
	/// Indexed by talent position: PvPPoints and MonsterPoints look entries up by the indices in
	/// Maintenance.Current tables, and SyncUnits matches entries by array index.
	/// </summary>
	[Column("F")]
	public TalentNode[] Units;

	[Exposed]
	private int baseEnergy;

	[Exposed]
	private DateTime lastUpdate;

	[Exposed]
	private string armyId;

	[Exposed]
	private int[] heroBonus;

	/// <summary>
	/// Every derived level value below is read from Experience, so setting it changes Level,
	/// LevelInfo, HeroTroopInfo and the point pools on their next read.
	/// </summary>
	[Column("D")]
	public long Experience
	{
		get
		{
			return this.experience;
		}
		set
		{
			this._SetProperty<long>("Experience", ref this.experience, value);
		}
	}

	/// <summary>
	/// Null and empty ArmyID both count as inside the city.
	/// </summary>
	[Exposed]
	public bool IsInsideCity
	{
		get
		{
			return string.IsNullOrEmpty(this.ArmyID);
		}
	}

	[Exposed]
	public int Energy
	{
		get
		{
			// Regenerates from BaseEnergy at LevelInfo.jhd per hour since LastUpdate, capped at
			// LevelInfo.jhc and truncated to int; e.g. BaseEnergy 10, 2.5 hours elapsed, jhd 2
			// gives 15, or jhc if that is lower.
			return (int)Math.Min((double)this.LevelInfo.jhc, (double)this.BaseEnergy + (ServerClock.GetTime() - this.LastUpdate).TotalHours * this.LevelInfo.jhd);
		}
	}

	[Column("E")]
	public int State
	{
		get
		{
			return this.state;
		}
		set
		{
			this._SetProperty<int>("State", ref this.state, value);
		}
	}

	[Exposed]
	public int Level
	{
		get
		{
			return Maintenance.Current.GetLevel(this.Experience);
		}
	}

	[Exposed]
	public LevelTable LevelInfo
	{
		get
		{
			return Maintenance.Current.GetLevelInfo(this.Experience);
		}
	}

	[Exposed]
	public GridCell HeroTroopInfo
	{
		get
		{
			return CurrencyList.Current.GetTroop(this.HeroId, this.Level);
		}
	}

	[Column("G")]
	public int BaseEnergy
	{
		get
		{
			return this.baseEnergy;
		}
		set
		{
			this._SetProperty<int>("BaseEnergy", ref this.baseEnergy, value);
		}
	}

	[Column("H")]
	public DateTime LastUpdate
	{
		get
		{
			return this.lastUpdate;
		}
		set
		{
			this._SetProperty<DateTime>("LastUpdate", ref this.lastUpdate, value);
		}
	}

	[Column("I")]
	public string ArmyID
	{
		get
		{
			return this.armyId;
		}
		set
		{
			this._SetProperty<string>("ArmyID", ref this.armyId, value);
		}
	}

	[Exposed]
	public long NextLevelExperience
	{
		get
		{
			// Asks for the threshold of Level + 1, so the table must answer for the level after
			// the current one.
			return Maintenance.Current.GetLevelExperience(this.Level + 1);
		}
	}

	[Exposed]
	public long CurrentLevelExperience
	{
		get
		{
			return Maintenance.Current.GetLevelExperience(this.Level);
		}
	}

	[Exposed]
	public int PvPPoints
	{
		get
		{
			// Starts from the level's jha budget and subtracts CurrentPoints of every unit listed
			// in Maintenance.Current.ghk; with jha 20, ghk {{0,2},{5}} and three units, units 0
			// and 2 are subtracted and index 5 is skipped.
			int points = this.LevelInfo.jha;
			for (int i = 0; i < Maintenance.Current.ghk.Length; i = checked(i + 1))
			{
				for (int j = 0; j < Maintenance.Current.ghk[i].Length; j = checked(j + 1))
				{
					int talent = Maintenance.Current.ghk[i][j];
					// Indices outside Units are ignored; an index listed twice is subtracted
					// twice, and checked arithmetic throws OverflowException on overflow.
					if (0 <= talent && talent < this.Units.Length)
					{
						points = checked(points - this.Units[talent].CurrentPoints);
					}
				}
			}
			return points;
		}
	}

	[Exposed]
	public int MonsterPoints
	{
		get
		{
			// Same calculation as PvPPoints, but from the jhb budget and the
			// Maintenance.Current.ghl index lists.
			int points = this.LevelInfo.jhb;
			for (int i = 0; i < Maintenance.Current.ghl.Length; i = checked(i + 1))
			{
				for (int j = 0; j < Maintenance.Current.ghl[i].Length; j = checked(j + 1))
				{
					int talent = Maintenance.Current.ghl[i][j];
					if (0 <= talent && talent < this.Units.Length)
					{
						points = checked(points - this.Units[talent].CurrentPoints);
					}
				}
			}
			return points;
		}
	}

	[Column("J")]
	public int[] HeroBonus
	{
		get
		{
			return this.heroBonus;
		}
		set
		{
			this._SetProperty<int[]>("HeroBonus", ref this.heroBonus, value);
		}
	}

	public void SyncUnits(TalentNode[] updatedSkills)
	{
		// Only Level is copied, by position; entries beyond this hero's Units are dropped and
		// extra local entries keep their old levels.
		for (int i = 0; i < updatedSkills.Length; i = checked(i + 1))
		{
			if (i < this.Units.Length)
			{
				this.Units[i].Level = updatedSkills[i].Level;
			}
		}
		// Notifies "Skills" once after the loop rather than per unit.
		this._NotifyPropertyChanged("Skills");
	}

	public void Assign(object newData)
	{
		// Input that is not a Hero is ignored; Id, Name, HeroId, Tag and the Units array itself
		// are never replaced.
		Hero hero = newData as Hero;
		if (hero != null)
		{
			this.Experience = hero.Experience;
			this.State = hero.State;
			this.BaseEnergy = hero.BaseEnergy;
			this.LastUpdate = hero.LastUpdate;
			this.ArmyID = hero.ArmyID;
			this.HeroBonus = hero.HeroBonus;
			this.SyncUnits(hero.Units);
		}
	}
}
