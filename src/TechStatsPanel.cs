using Mineria.Data;

/// <summary>
/// What a technology does now and at its next level.
/// </summary>
public sealed class TechStatsPanel : DisposableObject
{
    private readonly UIWidget root;

    public TechStatsPanel(UIWidget root)
    {
        this.root = root;
    }

    public UIWidget GetContainer()
    {
        return root;
    }

    /// <summary>current is null below level 1; next is null at the top level.</summary>
    public void ShowStats(Technology current, Technology next)
    {
        root.GetChild<UILabel>("Current").text = current == null ? string.Empty : current.Description;
        root.GetChild<UILabel>("Next").text = next == null ? string.Empty : next.Description;
    }
}
