/// <summary>
/// One level of a talent: its name and description keys, its bonus, the talent points it costs and
/// the talent levels it needs (lag: talent index, minimum level); its bonus kind is BonusInfo.
/// </summary>
public sealed class TalentLevelInfo
{
    public string Name;
    public string Description;
    public int BonusId;
    public float BonusValue;
    public int Points;
    public ColumnPair[] lag;

    public BonusCalculator BonusInfo
    {
        get { return BonusCalculator.FindById(BonusId); }
    }
}
