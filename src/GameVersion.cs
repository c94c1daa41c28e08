/*
 * Parses a dotted version string into integer components and orders versions one component at a
 * time. A missing component reads as 0 through _GetComponent. CompareTo, the relational operators,
 * == and Equals all go through that padding, so "1.2" and "1.2.0" count as equal.
 * SelectByBuildVersion uses this ordering to choose between two addresses against
 * ClientSettings.BuildVersion.
 */
using System;

public sealed class GameVersion : IComparable
{
    /// <summary>
    /// Each dot-separated piece becomes one component, and a piece that fails to parse becomes 0,
    /// so "1.x.3" yields 1, 0, 3. A null or empty string gives no components, and every property
    /// then reads 0.
    /// </summary>
    public GameVersion(string version)
    {
        if (!string.IsNullOrEmpty(version))
        {
            string[] version_info = version.Split(new char[] { '.' });
            this.version_info = new int[version_info.Length];

            for (int i = 0; i < version_info.Length; i++)
            {
                if (!int.TryParse(version_info[i], out this.version_info[i]))
                {
                    this.version_info[i] = 0;
                }
            }
        }
        else this.version_info = new int[] { };
    }

    #region Property
    public int Major
    {
        get { return _GetComponent(0); }
    }

    public int Minor
    {
        get { return _GetComponent(1); }
    }

    public int Revision
    {
        get { return _GetComponent(2); }
    }

    public int Build
    {
        get { return _GetComponent(3); }
    }

    #endregion // Property

    #region Method
    public int CompareTo(object source)
    {
        GameVersion source_version = source as GameVersion;
        // Scans up to the longer component count and returns the difference at the first component
        // that differs. So "1.5" against "1.2" gives 3, and "1.2" against "1.2.0" gives 0.
        int max_length = Math.Max(version_info.Length, source_version.version_info.Length);
        int compare_value = 0;

        for (int i = 0; i < max_length; i++)
        {
            compare_value = _GetComponent(i) - source_version._GetComponent(i);
            if (compare_value != 0) break;

        }
        return compare_value;
    }
    public static bool operator >=(GameVersion a, GameVersion b)
    {
        return a.CompareTo(b) >= 0;
    }
    public static bool operator <=(GameVersion a, GameVersion b)
    {
        return a.CompareTo(b) <= 0;
    }
    public static bool operator >(GameVersion a, GameVersion b)
    {
        return a.CompareTo(b) > 0;
    }
    public static bool operator <(GameVersion a, GameVersion b)
    {
        return a.CompareTo(b) < 0;
    }
    public static bool operator ==(GameVersion a, GameVersion b)
    {
        // The reference checks come first, so two nulls are equal and a single null is unequal
        // without calling CompareTo.
        if (ReferenceEquals(a, b)) return true;
        if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
        return a.CompareTo(b) == 0;
    }
    public static bool operator !=(GameVersion a, GameVersion b)
    {
        return !(a == b);
    }
    public override bool Equals(object obj)
    {
        return CompareTo(obj) == 0;
    }

    public override int GetHashCode()
    {
        // Versions that compare equal share their first four components, so they produce the same
        // formatted text and therefore the same hash.
        return ToString().GetHashCode();
    }
    public override string ToString()
    {
        return string.Format(MessageFactory.LookupString(1648974724), Major, Minor, Revision, Build);
    }
    #endregion // Method
    private int _GetComponent(int index)
    {
        int component = 0;
        if (version_info != null && index < version_info.Length)
            component = version_info[index];
        return component;
    }
    #region Field
    int[] version_info = null;
    #endregion // Field

    #region Utility
    public static string SelectByBuildVersion(string default_address, string modified_address, string mod_according_version)
    {
        // Returns modified_address only when mod_according_version is non-empty and not newer than
        // the running build. A threshold of "2.1" with build "2.1.5" picks modified_address, and
        // an empty threshold keeps default_address.
        string valid_address = default_address;

        if (!string.IsNullOrEmpty(mod_according_version))
        {
            GameVersion target_version = new GameVersion(mod_according_version);
            GameVersion current_version = new GameVersion(ClientSettings.BuildVersion);
            if (target_version <= current_version)
            {
                valid_address = modified_address;
            }
        }
        return valid_address;
    }
    #endregion
}
