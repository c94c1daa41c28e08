using Mineria.Network;

/// <summary>
/// The request of the hero and army setup commands.
/// </summary>
public sealed class ArmyRequestPayload : BaseRequest
{
    /// <summary>The talent that AddSkillPoints raises a level.</summary>
    public int SkillIndex;
}
