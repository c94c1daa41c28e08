/// <summary>
/// Offers two lookups by a long key, one of which also takes a sub key.
/// </summary>
public interface ILookupService
{
    am Lookup(long key, long subKey);
    int Lookup(long key);
}
