/// <summary>
/// A range of values (Minimum to Maximum) over a table of levels.
/// </summary>
public sealed class RangeSet
{
    public int Minimum;
    public int Maximum;
    public int[] Table;

    public static RangeSet Create(int minimum, int maximum, int[] table)
    {
        return new RangeSet { Minimum = minimum, Maximum = maximum, Table = table };
    }
}
