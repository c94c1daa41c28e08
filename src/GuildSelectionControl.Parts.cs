public sealed partial class GuildSelectionControl
{
    /// <summary>What the control lists: the guild's members, or the players applying to it.</summary>
    public enum GuildListMode
    {
        Member,
        Application
    }
}
