/// <summary>
/// Represents a response that holds a list of armies.
/// </summary>
public sealed class ArmyListResponse : Mineria.Network.BaseResponse
{
	/// <summary>
	/// Get or sets the collection of armies.
	/// </summary>
	[Column("A")]
	public BattleContext[] Armies;
}
