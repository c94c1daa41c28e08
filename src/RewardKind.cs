/// <summary>
/// A kind of reward that the game's tables hand out.
/// </summary>
public sealed class RewardKind
{
}
