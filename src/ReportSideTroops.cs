/// <summary>
/// The troop kinds of a side in a battle report: the troop table's entries, with the side's bonuses.
/// </summary>
public sealed class ReportSideTroops : IGridSource
{
    private readonly CurrencyList table;
    private readonly int[] bonuses;

    public ReportSideTroops(CurrencyList table, int[] bonuses)
    {
        this.table = table;
        this.bonuses = bonuses;
    }

    public GridCell GetCell(int type, int level)
    {
        return table.GetTroop(type, level);
    }
}
