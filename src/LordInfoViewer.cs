using ServiceHub.Model;
using UnityEngine;

/// <summary>
/// Shows a lord: their profile, or their city on the map.
/// </summary>
public static class LordInfoViewer
{
    public static ArenaMessageBuilder ShowProfile(LordInfo lord)
    {
        return Mineria.GUI.UIDialog.CreateDialog<ArenaMessageBuilder>(DialogHelper.GetRootObject(), ArenaMessageBuilder.Prefab, lord);
    }

    public static void VisitCity(LordInfo lord)
    {
        ServiceHub.Scene.MainScene.JumpTo(lord.Continent ?? PlayerState.Current.Continent, new Vector2(lord.X, lord.Y));
    }
}
