using Mineria.Data;

/// <summary>
/// The troop kind a troop-level technology brings: its name, level and power.
/// </summary>
public sealed class TroopInfoPanel : DisposableObject
{
    private readonly UIWidget root;

    public TroopInfoPanel(UIWidget root)
    {
        this.root = root;
    }

    public UIWidget GetContainer()
    {
        return root;
    }

    public void ShowTroop(GridCell troop)
    {
        root.GetChild<UILabel>("Name").text = troop == null ? string.Empty : troop.Name;
        root.GetChild<UILabel>("Power").text = troop == null ? string.Empty : troop.Power.ToString();
    }
}
