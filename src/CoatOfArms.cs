/// <summary>
/// Holds three byte indices for shape, symbol and color. It resolves them against the keu, kev and
/// kew arrays of DailyDeals.Current, falling back to entry 0 when an index is past the end. Pack
/// and Unpack turn the three indices into one int, one byte each, and back again.
/// </summary>
public sealed class CoatOfArms
{
    private byte shapeId;
    private byte symbolId;
    private byte colorId;

    public CoatOfArms(byte shape, byte symbol, byte color) { this.shapeId = shape; this.symbolId = symbol; this.colorId = color; }
    /// <summary>
    /// Entry 0 is read before the range check, so each array needs at least one element. An index
    /// at or beyond the length yields that first entry; the same pattern holds for Symbol and
    /// Color.
    /// </summary>
    public string Shape {
        get {
            string shape = DailyDeals.Current.keu[0];
            if (0 <= this.shapeId && (int) this.shapeId < DailyDeals.Current.keu.Length)
                shape = DailyDeals.Current.keu[(int) this.shapeId];
            return shape;
        }
    }
    public byte ShapeIndex {
        get { return this.shapeId; }
        set { this.shapeId = value; }
    }
    public string Symbol {
        get {
            string symbol = DailyDeals.Current.kev[0];
            if (0 <= this.symbolId && (int) this.symbolId < DailyDeals.Current.kev.Length)
                symbol = DailyDeals.Current.kev[(int) this.symbolId];
            return symbol;
        }
    }
    public byte SymbolIndex {
        get { return this.symbolId; }
        set { this.symbolId = value; }
    }
    public UnityEngine.Color32 Color {
        get {
            CoatOfArmsColor tv_clr = DailyDeals.Current.kew[0];
            if (0 <= (int) this.colorId && (int) this.colorId < DailyDeals.Current.kew.Length)
                tv_clr = DailyDeals.Current.kew[(int) this.colorId];
            // Color32 takes red, green, blue and alpha in that order, so fmc, fmd and fme fill the
            // color channels and fmb fills the alpha.
            return new UnityEngine.Color32((byte) tv_clr.fmc, (byte) tv_clr.fmd, (byte) tv_clr.fme, (byte) tv_clr.fmb);
        }
    }
    public byte ColorIndex {
        get { return this.colorId; }
        set { this.colorId = value; }
    }
    /// <summary>
    /// Shape takes bits 0-7, symbol bits 8-15 and color bits 16-23. Shape 3, symbol 5 and color 2
    /// pack to 3 + 1280 + 131072 = 132355.
    /// </summary>
    public int Pack() { return (int) this.shapeId + ((int) this.symbolId << 8) + ((int) this.colorId << 16); }
    /// <summary>
    /// Masks each byte back out and ignores bits 24-31, so 132355 unpacks to shape 3, symbol 5 and
    /// color 2.
    /// </summary>
    public static CoatOfArms Unpack(int data) { return new CoatOfArms((byte) (data & (int) byte.MaxValue), (byte) ((data & 65280) >> 8), (byte) ((data & 16711680) >> 16)); }
}
