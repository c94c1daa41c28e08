/// <summary>
/// Comparable version contract that reads revision, major, minor and build, and applies ints,
/// epochs or other versions.
/// </summary>
public interface IVersion : System.IComparable<IVersion> {
    int GetRevision();
    int GetMajor();
    int GetMinor();
    void Apply(int value);
    int GetBuild();
    void SetRevision(int revision);
    void Apply(Epoch epoch);
    void Apply(IVersion other);
}
