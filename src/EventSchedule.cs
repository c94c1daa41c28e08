/// <summary>
/// A table of the game data, kept in Current; its other members come with the jobs that use them.
/// </summary>
public sealed class EventSchedule
{
    public static EventSchedule Current;

    /// <summary>The version of this table, sent back when asking for newer data.</summary>
    public string mfn;

    /// <summary>The prefab of an effect by its index.</summary>
    public string GetEffectName(int index)
    {
        return "Effect/" + index;
    }
}
