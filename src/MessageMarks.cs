/*
 * Holds MapLocationLink marks in an observable list and persists them. Load reads a stored
 * instance or starts empty, Save writes back under the same key, and SaveNew overwrites storage
 * with an empty instance. Setting MarksArray replaces the list contents.
 */
using System.Collections.Generic;
using Mineria.Data;

public sealed class MessageMarks : ObservableEntity
{
    [Exposed]
    public ObservableList<MapLocationLink> items = new ObservableList<MapLocationLink>(MessageFactory.LookupString(1648936227), true, true);
    public MessageMarks() { }

    [Column("A")]
    public MapLocationLink[] MarksArray
    {
        set
        {
            // Read flags are carried over by Id, so refilling the list does not reset messages
            // already read. A duplicate Id keeps the flag of its last entry.
            var readStates = new Dictionary<string, bool>();
            for (var i = 0; i < items.Count; i++)
                readStates[items[i].Id] = items[i].IsRead;
            items.Clear();
            // A null array leaves the list empty.
            if (value != null)
            {
                for (var i = 0; i < value.Length; i++)
                    value[i].IsRead = readStates.ContainsKey(value[i].Id) ? readStates[value[i].Id] : value[i].IsRead;
                items.AddRange(value);
            }
        }
        get { return this.items.ToArray(); }
    }

    public static MessageMarks Load()
    {
        var marks = ScreenInfo.jim<MessageMarks>(MessageFactory.LookupString(1648982006));
        // Nothing stored yields a fresh empty instance rather than null.
        if (marks == null)
            marks = new MessageMarks();
        return marks;
    }

    public void Save()
    {
        ScreenInfo.jij<MessageMarks>(this, MessageFactory.LookupString(1648982006));
    }

    public static void SaveNew()
    {
        var marks = new MessageMarks();
        marks.Save();
        // The temporary instance is released right after saving.
        PrefabUtils.ReleaseObject(ref marks);
    }

    protected override void _DisposeInternal()
    {
        PrefabUtils.ReleaseObject(ref items);
        base._DisposeInternal();
    }
}
