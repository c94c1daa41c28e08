/// <summary>
/// The coat of arms tables of the game data (shapes, symbols, colours), kept in Current.
/// </summary>
public sealed class DailyDeals
{
    public static DailyDeals Current;

    /// <summary>The version of this table, sent back when asking for newer data.</summary>
    public string ket;
    public string[] keu;
    public string[] kev;
    public CoatOfArmsColor[] kew;
    public Symbol[] SymbolsArray;

    public sealed class Symbol
    {
        public string iqo;
        public byte iqp;
    }
}
