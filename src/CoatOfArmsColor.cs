/// <summary>
/// One colour of the coat of arms table: alpha, red, green, blue.
/// </summary>
public sealed class CoatOfArmsColor
{
    public int fmb;
    public int fmc;
    public int fmd;
    public int fme;
}
