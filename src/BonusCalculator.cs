/// <summary>
/// A bonus kind of the game data (GuildData.gmm): its id (jmj), the list it shows in (jmm), its base
/// value in thousandths (jmp) and its name key. The statics read a bonus array, thousandths by id.
/// </summary>
public sealed class BonusCalculator
{
    public int jmj;
    public int jmm;
    public int jmp;
    public string NameKey;

    /// <summary>A bonus that turns something on rather than adding a value: no value is shown for it.</summary>
    public bool IsLockSwitchBonus;

    public string Name
    {
        get { return Localization.Get(NameKey); }
    }

    public static BonusCalculator FindById(int id)
    {
        return GuildData.Current.gmm.Find(bonus => bonus.jmj == id);
    }

    public static float ReadFraction(int id, int[] bonuses)
    {
        return bonuses != null && id >= 0 && id < bonuses.Length ? bonuses[id] / 1000f : 0f;
    }

    public static float GetValue(int id, int[] bonuses)
    {
        return ReadFraction(id, bonuses);
    }

    public static bool HasBonus(int id, int[] bonuses)
    {
        return ReadFraction(id, bonuses) > 0f;
    }
}
