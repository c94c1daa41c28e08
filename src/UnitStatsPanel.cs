using Mineria.Data;

/// <summary>
/// A troop kind's battle stats: how it attacks, what and how far, what it goes for first, how fast it moves.
/// </summary>
public sealed class UnitStatsPanel : DisposableObject
{
    private readonly UIWidget root;

    public UnitStatsPanel(UIWidget root)
    {
        this.root = root;
    }

    public UIWidget GetWidget()
    {
        return root;
    }

    public void SetUnit(GridCell unit)
    {
        root.GetChild<UILabel>("AttackType").text = unit.Stats.AttackType_String;
        root.GetChild<UILabel>("AttackTarget").text = unit.Stats.AttackTarget_String + " " + unit.Stats.DefaultAttackInfo.Range;
        root.GetChild<UILabel>("Preference").text = unit.Stats.AttackPreference_String;
        root.GetChild<UILabel>("MoveSpeed").text = unit.Stats.MoveSpeed.ToString();
    }
}
