using Mineria.Data;

/// <summary>
/// A troop kind's special skills: a suicide attack, a shield and its chance in 1000.
/// </summary>
public sealed class UnitSkillsPanel : DisposableObject
{
    private readonly UIWidget root;

    public UnitSkillsPanel(UIWidget root)
    {
        this.root = root;
    }

    public UIWidget GetWidget()
    {
        return root;
    }

    public void SetUnit(GridCell unit)
    {
        root.GetChild("Suicide").SetActive(unit.Stats.IsSuicide);
        root.GetChild("Shield").SetActive(unit.Stats.ShieldChance > 0);
        root.GetChild<UILabel>("Shield").text = unit.Stats.ShieldChance.ToString();
    }
}
