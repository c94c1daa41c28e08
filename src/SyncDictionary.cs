/*
 * Wraps a Dictionary so each read, write or conditional add runs under one private lock. Only
 * single calls are atomic: a TryGetValue followed by a set can interleave with other threads.
 */
using System.Collections.Generic;

internal sealed class SyncDictionary<TKey, TValue>
{
    private readonly Dictionary<TKey, TValue> _Entries;
    private readonly object _Locker = new object();

    /// <summary>
    /// initRetainCount is the dictionary's starting capacity.
    /// </summary>
    public SyncDictionary(int initRetainCount)
    {
        _Entries = new Dictionary<TKey, TValue>(initRetainCount);
    }

    public SyncDictionary()
    {
        _Entries = new Dictionary<TKey, TValue>();
    }

    public bool TryGetValue(TKey cKey, out TValue vVal)
    {
        lock (_Locker)
        {
            return _Entries.TryGetValue(cKey, out vVal);
        }
    }

    public TValue this[TKey cKey]
    {
        get
        {
            lock (_Locker)
            {
                // Throws KeyNotFoundException when the key is absent.
                return _Entries[cKey];
            }
        }
        set
        {
            lock (_Locker)
            {
                _Entries[cKey] = value;
            }
        }
    }

    /// <summary>
    /// Keeps the existing value when the key is already present; the check and the add happen under
    /// one lock.
    /// </summary>
    public void AddIfMissing(TKey cKey, TValue vVal)
    {
        lock (_Locker)
        {
            if (!_Entries.ContainsKey(cKey))
            {
                _Entries.Add(cKey, vVal);
            }
        }
    }
}
