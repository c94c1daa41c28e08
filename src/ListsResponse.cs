/*
 * Server response carrying two player arrays and two continent arrays in columns A to D.
 */
using Mineria.Network;

public sealed class ListsResponse : BaseResponse
{
	//data
	[Column("A")]
	public PlayerState[] Players;
	[Column("B")]
	public PlayerState[] OtherPlayers;
	[Column("C")]
	public ContinentData[] Items;
	[Column("D")]
	public ContinentData[] OtherItems;

	//constructor
	public ListsResponse()
	{
	}
}
