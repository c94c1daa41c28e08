using System;
using Mineria;
using Mineria.Data;
using UnityEngine;
/// <summary>
/// Represents a technology and its availability.
/// </summary>
public sealed class Technology {
    /// <summary>
    /// Flags bits: 1 disables, 2 makes secret, 4 marks faction war. Flags 5 is disabled and faction
    /// war but not secret. IsHidden forces both IsDisabled and IsSecret.
    /// </summary>
    [Column("A")]
    public int GroupId;
    [Column("B")]
    public int TypeId;
    [Column("C")]
    public string NameKey;
    [Column("D")]
    public string DescriptionKey;
    /// <summary>
    /// Contains the path data to the target sprite.
    /// </summary>
    [Column("E")]
    public string IconName;
    [Column("F")]
    public Cost Requirements;
    [Column("G")]
    public ColumnPair[] Prerequisites;
    [Column("H")]
    public TechLevelInfo Level;
    [Column("I")]
    public int CurrentLevel;
    /// <summary>
    /// Determines if any special considerations needs to be used.
    /// </summary>
    [Column("J")]
    public int Flags;
    /// <summary>
    /// Determines if this technology is missing all the tech requirements.
    /// </summary>
    [Exposed]
    public bool IsHidden { get { return (NotificationList.Current != null && NotificationList.Current.GetMaxLevel(GroupId) == 0); } }
    /// <summary>
    /// Determines if the technology is not available for upgrade.
    /// </summary>
    [Exposed]
    public bool IsDisabled { get { return ((Flags & 1) > 0) || IsHidden; } }
    /// <summary>
    /// Determines if the tech should be hidden for security reasons.
    /// Can be considered a super flag with along with disable.
    /// </summary>
    [Exposed]
    public bool IsSecret { get { return ((Flags & 2) > 0) || IsHidden; } }
    /// <summary>
    /// Determines if the tech should be checked strictly for faction war upgrades.
    /// </summary>
    [Exposed]
    public bool IsFactionWarTechnology { get { return ((Flags & 4) > 0); } }
    /// <summary>
    /// Determines if the faction war blocks the technology on the target continent.
    /// </summary>
    [Exposed]
    public bool IsBlockedIn(Continent continent) {
        // True only for a faction-war technology on a continent with CheckFactionWarTechnology,
        // and only when PlayerState.Current.Continent's eyl is NoCheckTechLevel or
        // CheckEquivalentTechLevel.
        bool blocked = false;
        if (IsFactionWarTechnology && continent.cco.CheckFactionWarTechnology) {
            switch (PlayerState.Current.Continent.cco.eyl) {
            case Server.Continent.NoCheckTechLevel:
            case Server.Continent.CheckEquivalentTechLevel:
                blocked = true;
                break;
            }
        }
        return blocked;
    }
    /// <summary>
    /// The bonus value of the current technology.
    /// </summary>
    [Exposed]
    public float BonusValue {
        // For example, dwv 1500 and jmp 500 give 2.0.
        get { return (Level.dwv + (BonusCalculator.FindById(TypeId).jmp)) / 1000f; }
    }
    /// <summary>
    /// Gets the icon link for the target buff.
    /// </summary>
    [Exposed]
    public string Icon {
        get {
            string icon;
            // IsSecret includes IsHidden, so hidden techs show UnKnownTech here and an empty Name.
            if (IsSecret) {
                icon = ScaleFormAssets.UnKnownTech;
            } else {
                icon = IconName;
            }
            return icon;
        }
    }
    /// <summary>
    /// The name of the technology, can use with local.
    /// </summary>
    [Exposed]
    public string Name {
        get {
            string name;
            if (IsSecret) {
                name = String.Empty;
            } else {
                name = Localization.Get(NameKey);
            }
            return name;
        }
    }
    /// <summary>
    /// The description of the technology, can use with local.
    /// </summary>
    [Exposed]
    public string Description {
        get {
            // gain is the step up from the previous level: 2.0 now and 1.5 at CurrentLevel - 1
            // give 0.5. At level 1 or below, gain equals BonusValue. The format arguments are
            // name, BonusValue, gain.
            float gain = BonusValue;
            if (CurrentLevel > 1) {
                gain -= NotificationList.Current.GetTechnology(GroupId, CurrentLevel - 1).BonusValue;
            }
            return String.Format(Localization.Get(DescriptionKey),
            BonusCalculator.FindById(TypeId).Name, BonusValue, gain);
        }
    }
    /// <summary>
    /// Determines if the technology is a troop level research.
    /// See TargetTroopLevel for more detail.
    /// </summary>
    [Exposed]
    public bool IsTroopLevelTech { get { return (TargetTroopInfo != null); } }
    /// <summary>
    /// Gets the current troop information for science non-min/max level tech.
    /// </summary>
    [Exposed]
    public GridCell TargetTroopInfo {
        get {
            GridCell troop = null;
            // The first eev row whose column-1 cell matches TypeId wins. A missing list or no
            // match gives null. Level.dwv / 1000 is integer division, so 2500 gives 2. Every read
            // scans again.
            if (CurrencyList.Current != null && CurrencyList.Current.eev != null) {
                for (int b = 0; b < CurrencyList.Current.eev.Length; b++) {
                    GridCell cell = CurrencyList.Current.GetTroop(b, 1);
                    if (cell != null && cell.ize == TypeId) {
                        troop = CurrencyList.Current.GetTroop(cell.TypeId, (Level.dwv / 1000));
                        break;
                    }
                }
            }
            return troop;
        }
    }
}
