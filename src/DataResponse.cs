/*
 * Declares a response with two payload fields, bound to columns "A" and "B".
 */
using Mineria.Network;

public sealed class DataResponse : BaseResponse
{
    [Column("A")]
    public BattleReport2 FirstPayload;

    [Column("B")]
    public cv SecondPayload;
}
