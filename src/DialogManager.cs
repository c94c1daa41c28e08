/// <summary>
/// The prefab of the action menus shown over a city or a building.
/// </summary>
public static class DialogManager
{
    public const string UIDialogWildMenu = "UIDialogWildMenu";
}
