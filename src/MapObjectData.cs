using Mineria.Data;

using System;
using System.Linq;

/// <summary>
/// Columns are keyed by their letter; ReflectionCache.GetMembers uses the ColumnAttribute name as
/// the key and skips the [Exposed] properties.
/// </summary>
public sealed class MapObjectData {
  #region Public Members
  [Column( "A" )] public int typeId;
  [Column( "B" )] public int defaultValue;
  [Column( "C" )] public string nameKey;
  /// <summary>
  /// ViewScale is ResourceMultiplier * Scale / 2; for example, 2 * 3 / 2 = 3. This value must be
  /// non-null for that property.
  /// </summary>
  [Column( "D" )] public ArmyView scaleInfo;
  /// <summary>
  /// Bits 0–2 give Kind (0–7), bit value 8 makes the object unselectable, and bit value 256 marks
  /// it perishable. Example: flags 13 gives Kind 5 and is not selectable.
  /// </summary>
  [Column( "F" )] public int flags;
  [Column( "G" )] public int tier;
  [Column( "H" )] public int[] rangeTable;
  /// <summary>
  /// Values above 10 count as terrain.
  /// </summary>
  [Column( "I" )] public byte terrainKind;
  [Column( "K" )] public long expiry;
  [Column( "L" )] public int selectionSize;
  /// <summary>
  /// With typeId 8, subType 1, 2 and 3 mark fortress, citadel and temple respectively.
  /// </summary>
  [Column( "M" )] public int subType;
  [Column( "N" )] public string displayNameKey;
  [Column( "O" )] public string miniMapIcon;
  [Column( "P" )] public string tooltipKey;
  /// <summary>
  /// An empty or null value falls back to "Icon_Map_NPC".
  /// </summary>
  [Column( "Q" )] public string npcIcon;
  [Column( "S" )] public int sortOrder;
  [Column( "T" )] public string miniMapVersionKey;
  [Column( "U" )] public string miniMapVersionSuffix;
  /// <summary>
  /// Used by GetCapacity when the continent has no counters for this type and tier.
  /// </summary>
  [Column( "R" )] public int defaultCapacity = 32;

  /// <summary>
  /// Gets the size of the selection.
  /// </summary>
  /// <value>The size of the selection.</value>
  [Exposed]
  public int SelectionSize { get { return selectionSize; } }

  /// <summary>
  /// Gets a value indicating this instance is the Temple building.
  /// </summary>
  /// <value><c>true</c> if this instance is temple; otherwise, <c>false</c>.</value>
  [Exposed]
  public bool IsTemple { get { return typeId == 8 && subType == 3; } }

  /// <summary>
  /// Gets a value indicating this instance is the Citadel Building.
  /// </summary>
  /// <value><c>true</c> if this instance is citadel; otherwise, <c>false</c>.</value>
  [Exposed]
  public bool IsCitadel { get { return typeId == 8 && subType == 2; } }


  /// <summary>
  /// Gets a value indicating this instance is the Fortress Building.
  /// </summary>
  /// <value><c>true</c> if this instance is fortress; otherwise, <c>false</c>.</value>
  [Exposed]
  public bool IsFortress { get { return typeId == 8 && subType == 1; } }

  /// <summary>
  /// Gets the owner display for the Temple if target is a Temple or Citadel
  /// </summary>
  /// <value>The temple owner title.</value>
  [Exposed]
  public string TempleOwnerTitle {
    get {
      // This is the default text, so fortress and every other non-temple, non-citadel type also
      // get it.
      string own = Localization.Get( "GUI_CITADEL_OWNER_TITLE" );

      if ( IsTemple ) {
        own = Localization.Get( "GUI_TEMPLE_OWNER_TITLE" );
      } else if ( IsCitadel ) {
        own = Localization.Get( MessageFactory.LookupString( 1648981418 ) );
      }

      return own;
    }
  }
  /// <summary>
  /// Gets the Region display for the Temple if target is a Temple or Citadel
  /// </summary>
  /// <value>The temple region title.</value>
  [Exposed]
  public string TempleRegionTitle {
    get {
      // The same fallback rule as TempleOwnerTitle applies.
      string rgn = Localization.Get( "GUI_CITADEL_REGION_TITLE" );

      if ( IsTemple ) {
        rgn = Localization.Get( "GUI_TEMPLE_REGION_TITLE" );
      } else if ( IsCitadel ) {
        rgn = Localization.Get( MessageFactory.LookupString( 1648893764 ) );
      }

      return rgn;
    }
  }
  /// <summary>
  /// Gets the temple troop cap.
  /// </summary>
  /// <value>The temple troop cap.</value>
  [Exposed]
  public long TempleTroopCap {
    get {
      long troopCap = 0;
      // Only typeId 8 has a cap; every other type reports 0.
      if ( typeId == 8 ) {
        troopCap = ConfigData.GetClampedValue( ConfigData.Current.KingdomCostTiers, tier );
      }
      return troopCap;
    }
  }
  /// <summary>
  /// Gets the adjusted view scale.
  /// </summary>
  /// <value>The view scale.</value>
  [Exposed]
  public float ViewScale { get { return ConfigData.Current.ResourceMultiplier * scaleInfo.Scale / 2f; } }

  /// <summary>
  /// Gets the localized name of this target.
  /// </summary>
  /// <value>The name.</value>
  [Exposed]
  public string Name { get { return Localization.Get( nameKey ); } }

  /// <summary>
  /// Gets the kind of target this is.
  /// </summary>
  /// <value>The kind.</value>
  [Exposed]
  public int Kind { get { return flags & 7; } }

  /// <summary>
  /// Determines whether this target is the Terrain.
  /// </summary>
  /// <value><c>true</c> if this instance is terrain; otherwise, <c>false</c>.</value>
  [Exposed]
  public bool IsTerrain { get { return terrainKind > 10; } }

  /// <summary>
  /// Determines whether this instance is selectable.
  /// </summary>
  /// <value><c>true</c> if this instance is selectable; otherwise, <c>false</c>.</value>
  [Exposed]
  public bool IsSelectable { get { return ( flags & 8 ) == 0; } }

  /// <summary>
  /// Determines whether this instance is perishable.
  /// </summary>
  /// <value><c>true</c> if this instance is perishable; otherwise, <c>false</c>.</value>
  [Exposed]
  public bool IsPerishable { get { return ( flags & 256 ) > 0; } }

  /// <summary>
  /// Gets the ranges for this target on the given continent.
  /// </summary>
  public RangeSet GetRanges( Continent user ) {
    int value = GetValue( user );
    // The single value serves as both bounds. The result is null when there is no range table.
    return rangeTable != null ? RangeSet.Create( value, value, rangeTable ) : null;
  }


  /// <summary>
  /// Gets the icon to display within map to represent an NPC.
  /// </summary>
  /// <value>The NP c_ icon.</value>
  [Exposed]
  public string NPC_Icon { get { return string.IsNullOrEmpty( npcIcon ) ? "Icon_Map_NPC" : npcIcon; } }

  /// <summary>
  /// Gets the minimap icon for the current version.
  /// </summary>
  /// <value>The minimap icon for current version.</value>
  [Exposed]
  public string MiniMapIconForCurrentVersion {
    get {
      string img = miniMapIcon;

      // The version-specific icon is used only when both key and suffix are set; otherwise the
      // plain icon is returned.
      if ( !string.IsNullOrEmpty( miniMapVersionKey ) && !string.IsNullOrEmpty( miniMapVersionSuffix ) ) {
        img = GameVersion.SelectByBuildVersion( miniMapIcon, miniMapVersionSuffix, miniMapVersionKey );
      }

      return img;
    }
  }
  /// <summary>
  /// Gets the value for the given continent, falling back to the default value.
  /// </summary>
  /// <returns>The value.</returns>
  public int GetValue( Continent user ) {
    // Per-continent counters override the record's defaults; here SecondaryCount supplies the
    // value.
    CounterSet counters = user.GetCounters( typeId, tier );
    int value;

    if ( counters != null ) {
      value = counters.SecondaryCount;
    } else {
      value = defaultValue;
    }

    return value;
  }
  /// <summary>
  /// Gets the capacity for the given continent, falling back to the default capacity.
  /// </summary>
  /// <returns>The capacity.</returns>
  public int GetCapacity( Continent user ) {
    // QuaternaryCount supplies the capacity; without counters, defaultCapacity (32 unless set)
    // applies.
    CounterSet counters = user.GetCounters( typeId, tier );
    int capacity;

    if ( counters != null ) {
      capacity = counters.QuaternaryCount;
    } else {
      capacity = defaultCapacity;
    }

    return capacity;
  }
  /// <summary>
  /// Finds and returns the entry for the specified type and subtype.
  /// </summary>
  /// <returns>The target data.</returns>
  /// <param name="typeID">Type ID.</param>
  /// <param name="subType">Sub type.</param>
  public static MapObjectData FindByTypeAndSubType( int typeID, int subType ) {
    MapObjectData target = null;

    // An out-of-range typeID returns null. subType is 1-based and clamped to the row length: with
    // 4 entries, 0 maps to index 0 and 9 maps to index 3.
    if ( 0 <= typeID && typeID < SeasonPass.Current.ObjectTable.Length ) {
      subType = Math.Max( 1, Math.Min( subType, SeasonPass.Current.ObjectTable[ typeID ].Length ) );
      target = SeasonPass.Current.ObjectTable[ typeID ][ subType - 1 ];
    }
    return target;
  }
  #endregion
}
