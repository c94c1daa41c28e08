using Mineria.Data;

/// <summary>
/// The bonus a technology gives at its level: the bonus's name and value.
/// </summary>
public sealed class TechBonusPanel : DisposableObject
{
    private readonly UIWidget root;

    public TechBonusPanel(UIWidget root)
    {
        this.root = root;
    }

    public UIWidget GetContainer()
    {
        return root;
    }

    public void ShowBonus(BuildingState technology)
    {
        BonusCalculator bonus = BonusCalculator.FindById(technology.Info.TypeId);
        root.GetChild<UILabel>("Name").text = bonus == null ? string.Empty : bonus.Name;
        root.GetChild<UILabel>("Value").text = technology.Level > 0 ? technology.Info.BonusValue.ToString("P0") : string.Empty;
    }
}
