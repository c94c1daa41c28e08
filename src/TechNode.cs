using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A cell of the technology tree: a technology (kind 0: its icon, name and level, gray while its next
/// level is locked) or a connector leading from one (kind -1 up, -2 down, -3 left, -4 right), lit once
/// that technology has a level.
/// </summary>
public sealed class TechNode : UIControl
{
    private readonly int kind;
    private BuildingState state;

    public TechNode(GameObject parent, int kind) : base(kind == 0 ? "TechTree/Node" : "TechTree/Connector", parent)
    {
        this.kind = kind;
    }

    public int GetKind()
    {
        return kind;
    }

    public void SetTechnology(BuildingState technology)
    {
        state = technology;
        Refresh();
    }

    public void SetLit(bool lit)
    {
        UIObject.Grayscale(!lit);
    }

    public BuildingState GetTechnology()
    {
        return state;
    }

    public bool HasLevel()
    {
        return state != null && state.Level > 0;
    }

    public void Refresh()
    {
        if (state == null)
            return;
        UIObject.GetChild<UISprite>("Icon").spriteName = state.Info.Icon;
        UIObject.GetChild<UILabel>("Name").text = state.Info.Name;
        UIObject.GetChild<UILabel>("Level").text = state.Level + "/" + state.MaxLevel;
        UIObject.Grayscale(state.Level == 0 && state.IsNextLevelLocked);
    }
}
