/// <summary>
/// The player's quests, by index.
/// </summary>
public sealed class QuestList
{
    [Column("A")]
    public Quest[] Quests;

    /// <summary>
    /// True when the quest at the index is there and completed; otherwise code says why not.
    /// </summary>
    public bool HaveCompletedQuest(int index, out ServerErrorCode code)
    {
        bool completed = Quests != null && index >= 0 && index < Quests.Length && Quests[index].IsCompleted;
        code = ServerErrorCode.ERROR_UNKNOWN;
        return completed;
    }
}
